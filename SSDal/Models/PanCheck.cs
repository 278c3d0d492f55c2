/*
 * Holds the PAN check request, its reply with four lookup lists that start empty, and the
 * one-field e-mail test request and reply.
 */
using System.Collections.Generic;

namespace SSDal
{
    // DTOs of CommonController.PanCheck.cs: PAN check and the e-mail test.

    public class MOBPancheck
    {
        public string PANNo { get; set; }
    }

    public class MOBPancheckOP
    {
        /// <summary>
        /// result, PANResp and PANname are plain text; their values are whatever the producer
        /// writes.
        /// </summary>
        public string result { get; set; }
        public string PANResp { get; set; }
        public string PANname { get; set; }
        public List<FboDispatch> FboDispatchdetails { get; set; } = new List<FboDispatch>();
        public List<FboSecuQuestions> FboSecuQuestions { get; set; } = new List<FboSecuQuestions>();
        public List<FBONationality> FBONationality { get; set; } = new List<FBONationality>();
        public List<NationalityOthers> NationalityOthers { get; set; } = new List<NationalityOthers>();
    }

    public class FboDispatch
    {
        /// <summary>
        /// Each lookup row pairs a string id with a display name, so ids stay text even when they
        /// look numeric.
        /// </summary>
        public string Did { get; set; }
        public string Name { get; set; }
    }

    public class FboSecuQuestions
    {
        public string SQId { get; set; }
        public string Question { get; set; }
    }

    public class FBONationality
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class NationalityOthers
    {
        public string NOId { get; set; }
        public string Name { get; set; }
    }

    public class EmailTestinginput
    {
        /// <summary>
        /// EmailId is carried as given; nothing in this shape checks its format.
        /// </summary>
        public string EmailId { get; set; }
    }

    public class EmailTestingOutput
    {
        public string Msg { get; set; }
    }
}
