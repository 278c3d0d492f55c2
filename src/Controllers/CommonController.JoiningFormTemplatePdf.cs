/*
 * Web API actions on the partial CommonController. One builds a personalised welcome email and a
 * filled, flattened joining-form PDF, then mails them; the other three pass requests to
 * SSDal.SSDal.Instance.CommonService and wrap the result. The email action fills placeholders in
 * an XML template loaded from disk and reads the resulting description text as the mail body. It
 * then stamps the applicant's data into PDF form fields and hands the body and PDF bytes to
 * SendMail_SOLSANIXAppRegi, using settings from SetSMTPAloeLoginSettings. The service-backed
 * actions share one pattern: empty Info gives 404, a result gives 200, and any exception becomes a
 * 500 carrying the exception message.
 */
using System;
using System.Web;
using System.Linq;
using System.Net;
using System.Web.Http;
using SSDal;
using System.Data;
using System.Xml.Linq;
using System.Web.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using paytm;
using System.IO;
using System.Net.Http;
using SyneLin.Models;
using iTextSharp.text.pdf;
using System.Net.Http.Headers;
using SyneLin.Filters;
using iTextSharp.text;


namespace SyneLin.Controllers
{
    public partial class CommonController : ApiController
    {
        /// <summary>
        /// Takes the applicant, sponsor and location data as separate strings, fills both the email
        /// template and the PDF form with them, sends the mail with the PDF attached, and returns
        /// the filled body text. Nothing in this method catches exceptions, so an unparsable date,
        /// a missing template file or a mail failure reaches the caller instead of a result.
        /// </summary>
        [AccessTokenAuthorization(true)]
        public IHttpActionResult NewFBOWelcomeEmailJoiningThroughAppwithPDF18(
            string FBOSpouseId,
             string SponFname,
             string DistFname,
             string DistLname,
             string Address1,
             string Statename,
             string Cityname,
             string CountryName,
             string Mobile1,
             string Mobile2,
             string PinCode,
             string Email,
             string SponEmail,
             string SponMobile,
             string smothermedian,
             string SMaritalStatus,
             string sDateOfBirth,
             string SAAdharCardNo,
             string sPANNo,
             string SponLname,
             string FBONo,
             string Salutations,
             string SponSalutation,
             string PostalOfficeName,
             string SponMname,
             string DistMname,
             string FboAddress1,
             string FboAddress2,
             string FboAddress3,
             string FboAddress4,
             string SponAddress,
             string sponfirstname,
             string DistFirstname,
             string MailerDispatch,
             string Latitude,
             string Longitude,
             string IpAddress,
             string FBoCreatedDate
          )
        {
            string emailDescription = "";
            // The template file is loaded fresh on each call, so the placeholder replacements
            // below change only this in-memory copy, not the file on disk.
            var xdoc = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
            // The query is lazy and only runs in the foreach further down, after the CDATA
            // replacements, which is why the description it reads already carries the substituted
            // values.
            var templates = from template in xdoc.Descendants("EmailTemplates").Descendants("NewFBOWelcomeEmailJoiningThroughApp")
                        select template;
            // Placeholders are CDATA sections whose whole content is an @-prefixed marker;
            // XCData.ToString includes the <![CDATA[ ]]> wrapper, so a section with any other text
            // around the marker is not matched. The scan covers every CDATA node in the document,
            // not only those under the welcome template.
            var cdataNodes = xdoc.DescendantNodes().OfType<XCData>();
            foreach (var node in cdataNodes)
            {
                if (node.ToString() == "<![CDATA[@FBOSpouseId]]>")
                {
                    // WebUtility.HtmlEncode returns null for null input, so the ?? turns a missing
                    // value into an empty section, while other values are encoded, e.g. A&B
                    // becomes A&amp;B. Only the fourteen markers checked in this loop are
                    // replaced; a marker for any other parameter stays as written.
                    node.Value = WebUtility.HtmlEncode(FBOSpouseId) ?? "";
                }
                if (node.ToString() == "<![CDATA[@SponFname]]>")
                {
                    node.Value = WebUtility.HtmlEncode(SponFname) ?? "";
                }
                if (node.ToString() == "<![CDATA[@DistFname]]>")
                {
                    node.Value = WebUtility.HtmlEncode(DistFname) ?? "";
                }
                if (node.ToString() == "<![CDATA[@Address1]]>")
                {
                    node.Value = WebUtility.HtmlEncode(Address1) ?? "";
                }
                if (node.ToString() == "<![CDATA[@Statename]]>")
                {
                    node.Value = WebUtility.HtmlEncode(Statename) ?? "";
                }
                if (node.ToString() == "<![CDATA[@Cityname]]>")
                {
                    node.Value = WebUtility.HtmlEncode(Cityname) ?? "";
                }
                if (node.ToString() == "<![CDATA[@CountryName]]>")
                {
                    node.Value = WebUtility.HtmlEncode(CountryName) ?? "";
                }
                if (node.ToString() == "<![CDATA[@Mobile1]]>")
                {
                    node.Value = WebUtility.HtmlEncode(Mobile1) ?? "";
                }
                if (node.ToString() == "<![CDATA[@Mobile2]]>")
                {
                    node.Value = WebUtility.HtmlEncode(Mobile2) ?? "";
                }
                if (node.ToString() == "<![CDATA[@PinCode]]>")
                {
                    node.Value = WebUtility.HtmlEncode(PinCode) ?? "";
                }
                if (node.ToString() == "<![CDATA[@Email]]>")
                {
                    node.Value = WebUtility.HtmlEncode(Email) ?? "";
                }
                if (node.ToString() == "<![CDATA[@SponEmail]]>")
                {
                    node.Value = WebUtility.HtmlEncode(SponEmail) ?? "";
                }
                if (node.ToString() == "<![CDATA[@SponMobile]]>")
                {
                    node.Value = WebUtility.HtmlEncode(SponMobile) ?? "";
                }
                if (node.ToString() == "<![CDATA[@FBONo]]>")
                {
                    node.Value = WebUtility.HtmlEncode(FBONo) ?? "";
                }

            }
            // If several templates match, the last one's description wins; if none match, the body
            // stays empty, and if the element has no description child the cast yields null.
            foreach (var item in templates)
            {
                emailDescription = (string)item.Element("description");
            }

            byte[] ByteArray;

            using (MemoryStream ms = new MemoryStream())
            {
                // pdfTemplate is read as the source form; the stamper writes the filled copy into
                // ms.
                PdfReader reader = new PdfReader(pdfTemplate);
                PdfStamper pdfStamperobj = new PdfStamper(reader, ms);
                AcroFields FormFields = pdfStamperobj.AcroFields;

                string createdDate = FBoCreatedDate.ToString();
                // Convert.ToDateTime parses with the current culture, so the same text can yield a
                // different day and month under other server settings; unparsable text throws
                // FormatException, and a null FBoCreatedDate throws on ToString. Parts are not
                // padded, so day 5 and month 3 give "5" and "3", not "05" and "03".
                DateTime dt = Convert.ToDateTime(createdDate);
                string jDay = dt.Day.ToString();
                string jMonth = dt.Month.ToString();
                string jYear = dt.Year.ToString();

                string bdate = sDateOfBirth.ToString();
                // The date of birth follows the same parsing rules as the join date; its parts
                // feed DOB_DD, DOB_MM and DOB_YYYY.
                DateTime adate = Convert.ToDateTime(bdate);
                string bday = adate.Day.ToString();
                string bmonth = adate.Month.ToString();
                string byear = adate.Year.ToString();


                // Each field gets its font size before its value; a null widget list applies the
                // size to every widget of that field, and the size is used when appearances are
                // generated.
                pdfStamperobj.AcroFields.SetFieldProperty("Applicant_Title", "textsize", 10f, null);
                FormFields.SetField("Applicant_Title", Salutations);
                pdfStamperobj.AcroFields.SetFieldProperty("Dt_Join_YYYY", "textsize", 10f, null);
                FormFields.SetField("Dt_Join_YYYY", jYear);
                pdfStamperobj.AcroFields.SetFieldProperty("Dt_Join_DD", "textsize", 10f, null);
                FormFields.SetField("Dt_Join_DD", jDay);
                pdfStamperobj.AcroFields.SetFieldProperty("SponsorAddress", "textsize", 10f, null);
                FormFields.SetField("SponsorAddress", SponAddress);
                pdfStamperobj.AcroFields.SetFieldProperty("AddressLN2", "textsize", 10f, null);
                // The two address parts are joined with no separator, so "Block A" and "Sector 9"
                // become "Block ASector 9".
                FormFields.SetField("AddressLN2", FboAddress3 + FboAddress4);
                // These check marks are fields drawn in the built-in Zapf Dingbats font, so the
                // value "4" shows as that font's glyph rather than a digit; one font object is
                // shared by all five marks.
                BaseFont baseFont = BaseFont.CreateFont(BaseFont.ZAPFDINGBATS, BaseFont.ZAPFDINGBATS, false);
                FormFields.SetFieldProperty("chkEmail", "textsize", 7f, null);
                FormFields.SetFieldProperty("chkEmail", "textfont", baseFont, null);
                // RegenerateField rebuilds the field's appearance so the new font and size are in
                // place before the value is set.
                FormFields.RegenerateField("chkEmail");
                FormFields.SetField("chkEmail", "4");
                FormFields.SetFieldProperty("chkPAN", "textsize", 7f, null);
                FormFields.SetFieldProperty("chkPAN", "textfont", baseFont, null);
                FormFields.RegenerateField("chkPAN");
                FormFields.SetField("chkPAN", "4");
                // The alternate-contact mark is drawn only when Mobile2 is not the empty string; a
                // null Mobile2 also differs from "" and gets the mark, while an empty one gets a
                // blank space.
                if (Mobile2 != "")
                {
                    FormFields.SetFieldProperty("chkAltCnt", "textsize", 7f, null);
                    FormFields.SetFieldProperty("chkAltCnt", "textfont", baseFont, null);
                    FormFields.RegenerateField("chkAltCnt");
                    FormFields.SetField("chkAltCnt", "4");
                }
                else
                {
                    FormFields.SetField("chkAltCnt", " ");
                }
                FormFields.SetFieldProperty("chkMobile", "textsize", 7f, null);
                FormFields.SetFieldProperty("chkMobile", "textfont", baseFont, null);
                FormFields.RegenerateField("chkMobile");
                FormFields.SetField("chkMobile", "4");
                FormFields.SetFieldProperty("chkConfirm", "textsize", 7f, null);
                FormFields.SetFieldProperty("chkConfirm", "textfont", baseFont, null);
                FormFields.RegenerateField("chkConfirm");
                FormFields.SetField("chkConfirm", "4");
                pdfStamperobj.AcroFields.SetFieldProperty("SponsorFBOID", "textsize", 10f, null);
                FormFields.SetField("SponsorFBOID", FBOSpouseId);
                pdfStamperobj.AcroFields.SetFieldProperty("SponserEmail", "textsize", 10f, null);
                FormFields.SetField("SponserEmail", SponEmail);
                pdfStamperobj.AcroFields.SetFieldProperty("Email", "textsize", 10f, null);
                FormFields.SetField("Email", Email);
                pdfStamperobj.AcroFields.SetFieldProperty("Applicant_LastName", "textsize", 10f, null);
                FormFields.SetField("Applicant_LastName", DistLname);
                pdfStamperobj.AcroFields.SetFieldProperty("SponsorMobile", "textsize", 10f, null);
                FormFields.SetField("SponsorMobile", SponMobile);
                pdfStamperobj.AcroFields.SetFieldProperty("GeoLocation", "textsize", 6f, null);
                // Latitude 12.9 and Longitude 77.5 give "(Lat,Lag):(12.9,77.5)", set in 6-point
                // type like the IP and timestamp fields.
                FormFields.SetField("GeoLocation", "(Lat,Lag):(" + Latitude + "," + Longitude + ")");
                pdfStamperobj.AcroFields.SetFieldProperty("PostalCode", "textsize", 10f, null);
                FormFields.SetField("PostalCode", PinCode);
                pdfStamperobj.AcroFields.SetFieldProperty("SponsorTitle", "textsize", 10f, null);
                FormFields.SetField("SponsorTitle", SponSalutation);
                pdfStamperobj.AcroFields.SetFieldProperty("Dt_Join_MM", "textsize", 10f, null);
                FormFields.SetField("Dt_Join_MM", jMonth);
                pdfStamperobj.AcroFields.SetFieldProperty("DOB_MM", "textsize", 10f, null);
                FormFields.SetField("DOB_MM", bmonth);
                pdfStamperobj.AcroFields.SetFieldProperty("Maritial Status", "textsize", 10f, null);
                FormFields.SetField("Maritial Status", SMaritalStatus);
                pdfStamperobj.AcroFields.SetFieldProperty("DOB_YYYY", "textsize", 10f, null);
                FormFields.SetField("DOB_YYYY", byear);
                pdfStamperobj.AcroFields.SetFieldProperty("IPAddress", "textsize", 6f, null);
                FormFields.SetField("IPAddress", "IP:" + IpAddress);
                pdfStamperobj.AcroFields.SetFieldProperty("State", "textsize", 10f, null);
                FormFields.SetField("State", Statename);
                pdfStamperobj.AcroFields.SetFieldProperty("SponsorFirstName", "textsize", 10f, null);
                FormFields.SetField("SponsorFirstName", sponfirstname);
                pdfStamperobj.AcroFields.SetFieldProperty("SponsorLastName", "textsize", 10f, null);
                FormFields.SetField("SponsorLastName", SponLname);
                pdfStamperobj.AcroFields.SetFieldProperty("Nationality", "textsize", 10f, null);
                FormFields.SetField("Nationality", CountryName);
                pdfStamperobj.AcroFields.SetFieldProperty("PostalOffice", "textsize", 10f, null);
                FormFields.SetField("PostalOffice", PostalOfficeName);

                pdfStamperobj.AcroFields.SetFieldProperty("Submission_DtTime", "textsize", 6f, null);
                // The stamp reuses the parsed created date, formatted by DateTime.ToString in the
                // current culture, rather than the time of this request.
                FormFields.SetField("Submission_DtTime", "DTS:" + dt.ToString());
                pdfStamperobj.AcroFields.SetFieldProperty("Mothers Maiden Name", "textsize", 10f, null);
                FormFields.SetField("Mothers Maiden Name", smothermedian);
                pdfStamperobj.AcroFields.SetFieldProperty("Mailer Dispatch Mode", "textsize", 10f, null);
                FormFields.SetField("Mailer Dispatch Mode", MailerDispatch);

                pdfStamperobj.AcroFields.SetFieldProperty("AddressLN1", "textsize", 10f, null);
                FormFields.SetField("AddressLN1", FboAddress2);
                pdfStamperobj.AcroFields.SetFieldProperty("Address", "textsize", 10f, null);
                FormFields.SetField("Address", FboAddress1);
                pdfStamperobj.AcroFields.SetFieldProperty("PAN", "textsize", 10f, null);
                FormFields.SetField("PAN", sPANNo);
                pdfStamperobj.AcroFields.SetFieldProperty("Applicant_F_M_Name", "textsize", 10f, null);
                FormFields.SetField("Applicant_F_M_Name", DistFirstname);
                pdfStamperobj.AcroFields.SetFieldProperty("Mobile", "textsize", 10f, null);
                FormFields.SetField("Mobile", Mobile1);
                pdfStamperobj.AcroFields.SetFieldProperty("FBOID", "textsize", 10f, null);
                FormFields.SetField("FBOID", FBONo);
                pdfStamperobj.AcroFields.SetFieldProperty("Alt Contact", "textsize", 10f, null);
                FormFields.SetField("Alt Contact", Mobile2);
                pdfStamperobj.AcroFields.SetFieldProperty("City", "textsize", 10f, null);
                FormFields.SetField("City", Cityname);
                pdfStamperobj.AcroFields.SetFieldProperty("DOB_DD", "textsize", 10f, null);
                FormFields.SetField("DOB_DD", bday);
                // Flattening turns the fields into static page content so they can no longer be
                // edited; generated appearances keep the filled values and the Zapf marks visible
                // after flattening.
                pdfStamperobj.FormFlattening = true;
                pdfStamperobj.AcroFields.GenerateAppearances = true;
                // The stamper writes the finished PDF into ms only on Close, so the bytes must be
                // copied after it; MemoryStream.ToArray still works once the stream is closed.
                pdfStamperobj.Close();
                ByteArray = ms.ToArray();
                ms.Close();
            }

            SyneLin.Models.EmailData edata = new SyneLin.Models.EmailData();

            // The welcome mail goes only to the applicant's Email; the sponsor's details appear
            // only inside the template and the form.
            edata.To = Email;
            edata.Subject = "NEW FBO WELCOME EMAIL - JOINING THROUGH APP";
            edata.MailBody = emailDescription;

            SyneLin.Models.SMTPSettings csmtpsettings = SetSMTPAloeLoginSettings();
            // The PDF bytes are passed as the attachment data; the mail is sent before the
            // response is built, so if sending throws, no 200 result is returned.
            SendMail_SOLSANIXAppRegi(csmtpsettings, edata, ByteArray);

            // The caller receives the filled body text, not the PDF.
            return Ok(emailDescription);
        }

        [HttpPost]
        [Route("InsofferMissinginsert")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult InsofferMissinginsert(EncParam encInfo)
        {
            try
            {
                // A null or empty Info yields 404 without touching the data layer; a null encInfo
                // throws here and is turned into a 500 below.
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    return Ok(SSDal.SSDal.Instance.CommonService.InsofferMissinginsert(GetEnvironment, encInfo));
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one raised by the data layer, becomes a 500 whose reason
                // phrase carries the exception message.
                var response = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(response);
            }
        }

        [HttpPost]
        [Route("NoticeBoardMessagesSelect")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult NoticeBoardMessagesSelect(EncParam encInfo)
        {
            try
            {
                // Null or empty Info returns 404 before the data layer is called.
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    return Ok(SSDal.SSDal.Instance.CommonService.NoticeBoardMessagesSelect(GetEnvironment, encInfo));
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception ex)
            {
                // Errors are reported the same way as in InsofferMissinginsert: a 500 with the
                // exception message as reason phrase.
                var response = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(response);
            }
        }

        [HttpPost]
        [Route("PAYMENTSELECT")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult PAYMENTSELECT()
        {
            try
            {
                // Whatever the data layer returns for the current environment is passed back
                // unchanged as a 200 result.
                return Ok(SSDal.SSDal.Instance.CommonService.PAYMENTSELECT(GetEnvironment));
            }
            catch (Exception ex)
            {
                // A failure in the data call becomes a 500 carrying the exception message, as in
                // the other actions.
                var response = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(response);
            }
        }
    }
}
