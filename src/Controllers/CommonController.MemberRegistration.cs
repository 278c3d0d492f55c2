/*
 * Handles mobile-client requests for a member's dashboard and for member registration. Each action
 * is marked with AccessTokenAuthorization and passes GetEnvironment and the posted object to a
 * method on SSDal.SSDal.Instance.CommonService. It then copies columns from the first row of the
 * first returned table onto a response object. Every exception is caught and reported as an "Error
 * occured" text in Msg or result, so callers check that string rather than the HTTP status. Before
 * the data layer is called, the registration actions save an optional base64 age-proof image with
 * SaveToRegDocs and put the generated file name in its place. On success, some actions pass the
 * returned sponsor, distributor and address fields to CongratulateSponsorApp and to a
 * NewFBOWelcomeEmailJoiningThroughAppwithPDF method.
 */
using System;
using System.Configuration;
using System.Security.Policy;
using System.Web;
using System.Web.Http;
using System.Data;
using System.Data.SqlClient;
using SyneLin.Filters;
using SSDal;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using iTextSharp.text.pdf;
using Newtonsoft.Json.Linq;

namespace SyneLin.Controllers
{
    public partial class CommonController : ApiController
    {
        /// <summary>
        /// Builds the dashboard response from the first row of table 0, plus page notices from
        /// table 1. Msg is "SUCCESS" when table 0 has a row, "FAILED" when the DataSet has no
        /// tables, and an error text when any read throws.
        /// </summary>
        [HttpPost]
        [Route("MobDashboard")]
        [AccessTokenAuthorization(true)]
        public MobDashboardInResult MobDashboard(MobDashboardIn obj)
        {
            MobDashboardInResult objout = new MobDashboardInResult();
            try
            {
                // A null DataSet makes the next line throw a NullReferenceException, which the
                // catch below turns into an error message.
                DataSet ds = SSDal.SSDal.Instance.CommonService.MobDashboard(GetEnvironment,obj);

                if (ds.Tables.Count > 0)
                {
                    // An empty first table skips every assignment, so the response goes back with
                    // Msg and all fields left at their defaults.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Msg is set before the column reads. A missing column name throws
                        // ArgumentException, and the catch then replaces "SUCCESS" with the error
                        // text, so a caller never sees "SUCCESS" together with a half-filled
                        // object.
                        objout.Msg = "SUCCESS";
                        // Calling ToString on a DBNull value gives an empty string, so null
                        // database columns reach the client as "" rather than null.
                        objout.Rankname = ds.Tables[0].Rows[0]["Rankname"].ToString();
                        objout.LastpurchaseCC = ds.Tables[0].Rows[0]["LastpurchaseCC"].ToString();
                        objout.InvNo = ds.Tables[0].Rows[0]["InvNo"].ToString();
                        objout.InvDate = ds.Tables[0].Rows[0]["InvDate"].ToString();
                        objout.PrevCC = ds.Tables[0].Rows[0]["PrevCC"].ToString();
                        objout.CurrCC = ds.Tables[0].Rows[0]["CurrCC"].ToString();
                        objout.totalCC = ds.Tables[0].Rows[0]["totalCC"].ToString();
                        objout.LastMonBonus = ds.Tables[0].Rows[0]["LastMonBonus"].ToString();
                        objout.TotalBonus = ds.Tables[0].Rows[0]["TotalBonus"].ToString();
                        objout.SponsorCount = ds.Tables[0].Rows[0]["SponsorCount"].ToString();
                        objout.FBOAvalBal = ds.Tables[0].Rows[0]["FBOAvalBal"].ToString();
                        objout.SaleNCPFlag = ds.Tables[0].Rows[0]["SaleNCPFlag"].ToString();
                        objout.ShopStatus = ds.Tables[0].Rows[0]["ShopStatus"].ToString();
                        objout.ShopMsg = ds.Tables[0].Rows[0]["ShopMsg"].ToString();
                        objout.MaxOrdLmt = ds.Tables[0].Rows[0]["MaxOrdLmt"].ToString();
                        objout.MaxOrdLmtMsg = ds.Tables[0].Rows[0]["MaxOrdLmtMsg"].ToString();
                        objout.MinOrdLmtPrm = ds.Tables[0].Rows[0]["MinOrdLmtPrm"].ToString();
                        objout.MinOrdLmtPrmMsg = ds.Tables[0].Rows[0]["MinOrdLmtPrmMsg"].ToString();
                        objout.MinOrdLmtSec = ds.Tables[0].Rows[0]["MinOrdLmtSec"].ToString();
                        objout.MinOrdLmtSecMsg = ds.Tables[0].Rows[0]["MinOrdLmtSecMsg"].ToString();
                        objout.KYCStatus = ds.Tables[0].Rows[0]["KYCStatus"].ToString();
                        objout.NotSts = Convert.ToString(ds.Tables[0].Rows[0]["NotSts"]);
                        // If this appSettings key is absent, the indexer returns null and ToString
                        // throws, and the whole dashboard call then reports an error.
                        string url = ConfigurationManager.AppSettings["redirect_API_Page_url"].ToString();
                        objout.ProfPic = Convert.ToString(ds.Tables[0].Rows[0]["ProfPic"]);
                        objout.Orderstatus = ds.Tables[0].Rows[0]["Orderstatus"].ToString();
                        objout.Refcheckmsg = ds.Tables[0].Rows[0]["Refcheckmsg"].ToString();
                        objout.OrderNotElgMsg = ds.Tables[0].Rows[0]["OrderNotElgMsg"].ToString();
                        objout.FBOStatus = ds.Tables[0].Rows[0]["FBOStatus"].ToString();
                        objout.KYCUpload = ds.Tables[0].Rows[0]["KYCUpload"].ToString();
                        objout.PANStatus = ds.Tables[0].Rows[0]["PANStatus"].ToString();
                        objout.FboOrderCount = ds.Tables[0].Rows[0]["FboOrderCount"].ToString();
                        objout.FboOrderType = ds.Tables[0].Rows[0]["FboOrderType"].ToString();
                        objout.FboOrderElgCC = ds.Tables[0].Rows[0]["FboOrderElgCC"].ToString();
                        objout.FboFirstOrdCC = ds.Tables[0].Rows[0]["FboFirstOrdCC"].ToString();
                        // The column is read as "freeGiftPromotionFlag" with a lowercase first
                        // letter. DataRow column lookup ignores case unless the table is
                        // case-sensitive.
                        objout.FreeGiftPromotionFlag = ds.Tables[0].Rows[0]["freeGiftPromotionFlag"].ToString();
                        // Table 1 is read whenever table 0 has a row. If the DataSet holds only
                        // one table, Tables[1] throws and the catch reports the error.
                        if (ds.Tables[1].Rows.Count > 0)
                        {
                            foreach (DataRow row in ds.Tables[1].Rows)
                            {
                                string Msg1 = row["Route"].ToString();
                                // PageID goes through a string. A DBNull value becomes "" and
                                // Convert.ToInt16 throws FormatException, as does any value
                                // outside the Int16 range.
                                Int16 PageID = Convert.ToInt16(row["PageID"].ToString());
                                // The PageID values 1 to 6 each select one notice field, and any
                                // other ID is ignored. If several rows share a PageID, the last
                                // row in table order wins because each match overwrites the field.
                                if (PageID == 1)
                                {
                                    objout.HomePagemsg = row["NoticeMsg"].ToString();
                                }
                                if (PageID == 2)
                                {
                                    objout.checkoutmsg = row["NoticeMsg"].ToString();
                                }
                                if (PageID == 3)
                                {
                                    objout.cartmsg = row["NoticeMsg"].ToString();
                                }
                                if (PageID == 4)
                                {
                                    objout.categorymsg = row["NoticeMsg"].ToString();
                                }
                                if (PageID == 5)
                                {
                                    objout.QuickOrdermsg = row["NoticeMsg"].ToString();
                                }
                                if (PageID == 6)
                                {
                                    objout.productsinglemsg = row["NoticeMsg"].ToString();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // This else pairs with the table-count test, not the row-count test, so it
                    // runs only when the DataSet has no tables at all.
                    objout.Msg = "FAILED";
                }
            }
            catch (Exception ex)
            {
                // There is no separator, so a FormatException yields text such as "Error
                // occuredInput string was not in a correct format."
                objout.Msg = "Error occured" + ex.Message;
            }

            return objout;
        }


        /// <summary>
        /// Saves the optional age-proof image and checks the PAN, mobile and email lengths. It then
        /// inserts or updates the member through the data layer and, on "Success", returns FBONo
        /// and PurchaseLimitFromMaster and calls CongratulateSponsorApp.
        /// </summary>
        [HttpPost]
        [Route("MobInsUpdFBO")]

        [AccessTokenAuthorization(true)]
        public MobInsUpdFBOOutput MobInsUpdFBO(MobInsUpdFBOIn obj)
        {

            MobInsUpdFBOOutput objout = new MobInsUpdFBOOutput();
            try
            {
                string uploadResult = "";

                if (!string.IsNullOrEmpty(obj.AgeProof))
                {
                    string guid = Guid.NewGuid().ToString();
                    // A string that is not valid base64 throws FormatException here, before any
                    // file is written. The catch then reports it as an error.
                    byte[] photo = Convert.FromBase64String(obj.AgeProof);
                    string fileName = "panpr_" + guid;
                    // The file name is built from a fresh GUID. "panpr_" is 6 characters, so
                    // Substring(0, 18) keeps the first 12 characters of the GUID's default
                    // 36-character form: 8 hex digits, a hyphen and 3 more hex digits. A result
                    // looks like "panpr_1a2b3c4d-5e6.jpg". The source string is 42 characters
                    // long, so the Substring cannot throw.
                    obj.AgeProof = fileName.Substring(0, 18) + ".jpg";
                    // AgeProof now holds the file name instead of the image data. This is what
                    // MobInsUpdFBO later sends to the data layer.
                    uploadResult = SaveToRegDocs(photo, obj.AgeProof);
                    // Only the exact string "OK" counts as a successful save. Any other return
                    // value is passed back as result, and the method returns before anything is
                    // sent to the database.
                    if (uploadResult != "OK")
                    {
                        objout.result = uploadResult;
                        return objout;
                    }
                }
                else
                {
                    obj.AgeProof = "";

                }



                string FBoFirstname;
                // A null Salutation, FirstName or LastName concatenates as an empty string. For
                // example, null, "Ravi", "K" gives " Ravi K".
                FBoFirstname = obj.Salutation + " " + obj.FirstName + " " + obj.LastName;
                string FBOSalutation;
                FBOSalutation = obj.Salutation;
                string FBOMothMaidenName;
                FBOMothMaidenName = obj.mothermedian;
                string FBOMaritalStatus;
                FBOMaritalStatus = "";
                // In this action, 1 maps to "Single" and 2 to "Married", and any other value,
                // including 0, also gives "Single".
                if (obj.MaritalStatus == 1)
                {
                    FBOMaritalStatus = "Single";
                }
                else if (obj.MaritalStatus == 2)
                {
                    FBOMaritalStatus = "Married";
                }
                else
                {
                    FBOMaritalStatus = "Single";
                }
                string FBOAddress;
                // Empty or null parts still keep their commas. For example, "A", "B", "", ""
                // becomes "A,B,,".
                FBOAddress = obj.Address1 + "," + obj.Address2 + "," + obj.Address3 + "," + obj.Address4;
                string FBODateofBirth;
                FBODateofBirth = obj.DateOfBirth;
                string FBOAAdharNo;
                FBOAAdharNo = obj.AAdharCardNo;
                string FBOPANNo;
                FBOPANNo = obj.PANNo;

                string FBOLatitude = obj.Latitude;
                string FBOLongitude = obj.Longitude;
                string FBOIPAddress = obj.IpAddress;


                // The checks are exact lengths, not just non-empty values. A 9-character PAN or an
                // 11-digit mobile is rejected with the "Empty" message. A null PANNo, Mobile1 or
                // Email throws NullReferenceException and is reported through the catch.
                if (obj.PANNo.Length == 10 && obj.Mobile1.Length == 10 && obj.Email.Length > 2)
                {
                    DataSet ds = SSDal.SSDal.Instance.CommonService.MobInsUpdFBO(GetEnvironment,obj);

                    // When the call returns no rows, result and FBONo stay unassigned, and the
                    // client gets neither a success nor a failure text.
                    if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        objout.result = ds.Tables[0].Rows[0]["result"].ToString();

                        // The comparison is ordinal and case-sensitive, so "success" or "SUCCESS"
                        // from the database takes the else branch and clears FBONo.
                        if (ds.Tables[0].Rows[0]["result"].ToString() == "Success")
                        {
                            objout.FBONo = ds.Tables[0].Rows[0]["FBONo"].ToString();
                            objout.PurchaseLimitFromMaster = ds.Tables[0].Rows[0]["PurchaseLimitFromMaster"].ToString();

                            string FBONo = ds.Tables[0].Rows[0]["FBONo"].ToString();
                            // SponFname holds the full name, first and last joined by a space, for
                            // example "Asha" and "Rao" give "Asha Rao". SponLname still holds only
                            // the last name. DistFname follows the same pattern.
                            string SponFname = (ds.Tables[0].Rows[0]["SponFname"].ToString()) + " " + (ds.Tables[0].Rows[0]["SponLname"].ToString());
                            string SponLname = (ds.Tables[0].Rows[0]["SponLname"].ToString());
                            string DistFname = (ds.Tables[0].Rows[0]["DistFname"].ToString()) + " " + (ds.Tables[0].Rows[0]["DistLname"].ToString());
                            string DistLname = (ds.Tables[0].Rows[0]["DistLname"].ToString());
                            string statename = (ds.Tables[0].Rows[0]["Statename"].ToString());
                            string cityname = (ds.Tables[0].Rows[0]["Cityname"].ToString());
                            string countryname = (ds.Tables[0].Rows[0]["CountryName"].ToString());
                            string mobile1 = (ds.Tables[0].Rows[0]["Mobile1"].ToString());
                            string mobile2 = (ds.Tables[0].Rows[0]["Mobile2"].ToString());
                            string Pin = (ds.Tables[0].Rows[0]["PinCode"].ToString());
                            string Email = (ds.Tables[0].Rows[0]["Email"].ToString());
                            string FboSpouse = (ds.Tables[0].Rows[0]["FBOSpouseId"].ToString());
                            string SponEmail = (ds.Tables[0].Rows[0]["SponEmail"].ToString());
                            string SponMobile = (ds.Tables[0].Rows[0]["SponMobile"].ToString());
                            string SponSalutation = (ds.Tables[0].Rows[0]["SponSalutation"].ToString());
                            string PostalOfficeName = (ds.Tables[0].Rows[0]["PostalOfficeName"].ToString());
                            string sponmname = ds.Tables[0].Rows[0]["SponMname"].ToString();
                            string Distmname = ds.Tables[0].Rows[0]["DistMname"].ToString();
                            string Address1 = (ds.Tables[0].Rows[0]["FboAddress1"].ToString());
                            string FboAddress2 = (ds.Tables[0].Rows[0]["FboAddress2"].ToString());
                            string FboAddress3 = (ds.Tables[0].Rows[0]["FboAddress3"].ToString());
                            string FboAddress4 = (ds.Tables[0].Rows[0]["FboAddress4"].ToString());
                            string spAddress = (ds.Tables[0].Rows[0]["SponAddress"].ToString());
                            string spFname = (ds.Tables[0].Rows[0]["SponFname"].ToString());
                            string ddFname = (ds.Tables[0].Rows[0]["DistFname"].ToString());
                            string MailerDispatch = (ds.Tables[0].Rows[0]["MailerDispatch"].ToString());

                            // This runs after the database change has completed. If it throws, the
                            // catch overwrites the "Success" result with an error text, even
                            // though the record is already saved.
                            CongratulateSponsorApp(FBONo, SponFname, SponLname, DistFname, DistLname, Address1, statename, cityname, countryname, mobile1, mobile2, Pin, Email, SponEmail);

                        }
                        else
                        {
                            objout.FBONo = "";
                        }
                    }
                }
                else
                {
                    // This text is returned for any length mismatch, not only for empty fields.
                    objout.result = "PAN/Mobile/Email is Empty Please try again";
                }
            }
            catch (Exception ex)
            {
                // This is also reached by exceptions thrown from SaveToRegDocs and
                // CongratulateSponsorApp, not only by data-layer failures.
                objout.result = "Error occured" + ex.Message;
            }
            return objout;
        }
        /// <summary>
        /// This is served at route "MobInsUpdFBORegi". It follows the same upload, validation and
        /// data-layer steps as MobInsUpdFBO and calls the same CommonService.MobInsUpdFBO, but uses
        /// a different marital-status mapping. After success, only FBONo and
        /// PurchaseLimitFromMaster are copied to the response, and no notification method is
        /// called.
        /// </summary>
        [HttpPost]
        [Route("MobInsUpdFBORegi")]
        [AccessTokenAuthorization(true)]
        public MobInsUpdFBOOutput MobInsUpdFBOReg(MobInsUpdFBOIn obj)
        {
            MobInsUpdFBOOutput objout = new MobInsUpdFBOOutput();
            try
            {
                string uploadResult = "";

                // This repeats the age-proof handling of MobInsUpdFBO: a base64 decode, a
                // generated "panpr_" file name 18 characters long plus ".jpg", and an early return
                // when SaveToRegDocs does not answer "OK".
                if (!string.IsNullOrEmpty(obj.AgeProof))
                {
                    string guid = Guid.NewGuid().ToString();
                    byte[] photo = Convert.FromBase64String(obj.AgeProof);
                    string fileName = "panpr_" + guid;
                    obj.AgeProof = fileName.Substring(0, 18) + ".jpg";
                    uploadResult = SaveToRegDocs(photo, obj.AgeProof);
                    if (uploadResult != "OK")
                    {
                        objout.result = uploadResult;
                        return objout;
                    }
                }
                else
                {
                    obj.AgeProof = "";

                }



                string FBoFirstname;
                FBoFirstname = obj.Salutation + " " + obj.FirstName + " " + obj.LastName;
                string FBOSalutation;
                FBOSalutation = obj.Salutation;
                string FBOMothMaidenName;
                FBOMothMaidenName = obj.mothermedian;
                string FBOMaritalStatus;
                FBOMaritalStatus = "";
                // In this action, 0 maps to "Single" and 1 to "Married", and any other value gives
                // "Single". The same request value can therefore yield a different string here
                // than in MobInsUpdFBO.
                if (obj.MaritalStatus == 0)
                {
                    FBOMaritalStatus = "Single";
                }
                else if (obj.MaritalStatus == 1)
                {
                    FBOMaritalStatus = "Married";
                }
                else
                {
                    FBOMaritalStatus = "Single";
                }
                string FBOAddress;
                FBOAddress = obj.Address1 + "," + obj.Address2 + "," + obj.Address3 + "," + obj.Address4;
                string FBODateofBirth;
                FBODateofBirth = obj.DateOfBirth;
                string FBOAAdharNo;
                FBOAAdharNo = obj.AAdharCardNo;
                string FBOPANNo;
                FBOPANNo = obj.PANNo;

                string FBOLatitude = obj.Latitude;
                string FBOLongitude = obj.Longitude;
                string FBOIPAddress = obj.IpAddress;


                // These are the same exact-length checks as in MobInsUpdFBO: a 10-character PAN, a
                // 10-character Mobile1 and an Email longer than 2 characters.
                if (obj.PANNo.Length == 10 && obj.Mobile1.Length == 10 && obj.Email.Length > 2)
                {
                    DataSet ds = SSDal.SSDal.Instance.CommonService.MobInsUpdFBO(GetEnvironment, obj);

                    if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        objout.result = ds.Tables[0].Rows[0]["result"].ToString();

                        // On "Success" the row's columns are read, so a missing column throws and
                        // the catch replaces result with an error text.
                        if (ds.Tables[0].Rows[0]["result"].ToString() == "Success")
                        {
                            objout.FBONo = ds.Tables[0].Rows[0]["FBONo"].ToString();
                            objout.PurchaseLimitFromMaster = ds.Tables[0].Rows[0]["PurchaseLimitFromMaster"].ToString();

                            string FBONo = ds.Tables[0].Rows[0]["FBONo"].ToString();
                            string SponFname = (ds.Tables[0].Rows[0]["SponFname"].ToString()) + " " + (ds.Tables[0].Rows[0]["SponLname"].ToString());
                            string SponLname = (ds.Tables[0].Rows[0]["SponLname"].ToString());
                            string DistFname = (ds.Tables[0].Rows[0]["DistFname"].ToString()) + " " + (ds.Tables[0].Rows[0]["DistLname"].ToString());
                            string DistLname = (ds.Tables[0].Rows[0]["DistLname"].ToString());
                            string statename = (ds.Tables[0].Rows[0]["Statename"].ToString());
                            string cityname = (ds.Tables[0].Rows[0]["Cityname"].ToString());
                            string countryname = (ds.Tables[0].Rows[0]["CountryName"].ToString());
                            string mobile1 = (ds.Tables[0].Rows[0]["Mobile1"].ToString());
                            string mobile2 = (ds.Tables[0].Rows[0]["Mobile2"].ToString());
                            string Pin = (ds.Tables[0].Rows[0]["PinCode"].ToString());
                            string Email = (ds.Tables[0].Rows[0]["Email"].ToString());
                            string FboSpouse = (ds.Tables[0].Rows[0]["FBOSpouseId"].ToString());
                            string SponEmail = (ds.Tables[0].Rows[0]["SponEmail"].ToString());
                            string SponMobile = (ds.Tables[0].Rows[0]["SponMobile"].ToString());
                            string SponSalutation = (ds.Tables[0].Rows[0]["SponSalutation"].ToString());
                            string PostalOfficeName = (ds.Tables[0].Rows[0]["PostalOfficeName"].ToString());
                            string sponmname = ds.Tables[0].Rows[0]["SponMname"].ToString();
                            string Distmname = ds.Tables[0].Rows[0]["DistMname"].ToString();
                            string Address1 = (ds.Tables[0].Rows[0]["FboAddress1"].ToString());
                            string FboAddress2 = (ds.Tables[0].Rows[0]["FboAddress2"].ToString());
                            string FboAddress3 = (ds.Tables[0].Rows[0]["FboAddress3"].ToString());
                            string FboAddress4 = (ds.Tables[0].Rows[0]["FboAddress4"].ToString());
                            string spAddress = (ds.Tables[0].Rows[0]["SponAddress"].ToString());
                            string spFname = (ds.Tables[0].Rows[0]["SponFname"].ToString());
                            string ddFname = (ds.Tables[0].Rows[0]["DistFname"].ToString());
                            string MailerDispatch = (ds.Tables[0].Rows[0]["MailerDispatch"].ToString());

                        }
                        else
                        {
                            objout.FBONo = "";
                        }
                    }
                }
                else
                {
                    objout.result = "PAN/Mobile/Email is Empty Please try again";
                }
            }
            catch (Exception ex)
            {
                objout.result = "Error occured" + ex.Message;
            }
            return objout;
        }



        /// <summary>
        /// Sends the request object to CommonService.MobInsUpdFBOJson exactly as received. There is
        /// no image upload, no length validation and no notification, and only result, FBONo and
        /// PurchaseLimitFromMaster are mapped back.
        /// </summary>
        [HttpPost]
        [Route("InsUpdFBOJson")]
        [AccessTokenAuthorization(true)]
        public MobInsUpdFBOOutput InsUpdFBOJson(MobInsUpdFBOIn obj)
        {
            MobInsUpdFBOOutput objout = new MobInsUpdFBOOutput();
            try
            {
                DataSet ds = SSDal.SSDal.Instance.CommonService.MobInsUpdFBOJson(GetEnvironment, obj);

                // If the call returns no rows, result stays unassigned. This action has no "Empty"
                // or "FAILED" text.
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    objout.result = ds.Tables[0].Rows[0]["result"].ToString();

                    if (ds.Tables[0].Rows[0]["result"].ToString() == "Success")
                    {
                        objout.FBONo = ds.Tables[0].Rows[0]["FBONo"].ToString();
                        objout.PurchaseLimitFromMaster = ds.Tables[0].Rows[0]["PurchaseLimitFromMaster"].ToString();
                    }
                    else
                    {
                        objout.FBONo = "";
                    }
                }
            }
            catch (Exception ex)
            {
                objout.result = "Error occured" + ex.Message;
            }
            return objout;
        }



        /// <summary>
        /// Runs the same age-proof upload and name and address assembly as the registration
        /// actions. It then sets the response and every notification field from fixed literals,
        /// without any data-layer call, and invokes both CongratulateSponsorApp and
        /// NewFBOWelcomeEmailJoiningThroughAppwithPDF12.
        /// </summary>
        [HttpPost]
        [Route("MobInsUpdFBOTest")]
        [AccessTokenAuthorization(true)]
        public MobInsUpdFBOOutput MobInsUpdFBOTest(MobInsUpdFBOIn obj)
        {
            MobInsUpdFBOOutput objout = new MobInsUpdFBOOutput();
            try
            {
                string uploadResult;

                // A real file is still written by SaveToRegDocs when AgeProof is supplied, and a
                // failed save returns early as in the other actions.
                if (!string.IsNullOrEmpty(obj.AgeProof))
                {
                    string guid = Guid.NewGuid().ToString();
                    byte[] photo = Convert.FromBase64String(obj.AgeProof);
                    string fileName = "panpr_" + guid;
                    obj.AgeProof = fileName.Substring(0, 18) + ".jpg";
                    uploadResult = SaveToRegDocs(photo, obj.AgeProof);
                    if (uploadResult != "OK")
                    {
                        objout.result = uploadResult;
                        return objout;
                    }
                }
                else
                {
                    obj.AgeProof = "";

                }



                string FBoFirstname;
                FBoFirstname = obj.Salutation + " " + obj.FirstName + " " + obj.LastName;
                string FBOSalutation;
                FBOSalutation = obj.Salutation;
                string FBOMothMaidenName;
                FBOMothMaidenName = obj.mothermedian;
                string FBOMaritalStatus;
                FBOMaritalStatus = "";
                // This uses the same 0/1 mapping as MobInsUpdFBOReg. Here the resulting string is
                // actually passed to the PDF method as FBOMaritalStatus.
                if (obj.MaritalStatus == 0)
                {
                    FBOMaritalStatus = "Single";
                }
                else if (obj.MaritalStatus == 1)
                {
                    FBOMaritalStatus = "Married";
                }
                else
                {
                    FBOMaritalStatus = "Single";
                }
                string FBOAddress;
                FBOAddress = obj.Address1 + "," + obj.Address2 + "," + obj.Address3 + "," + obj.Address4;
                string FBODateofBirth;
                FBODateofBirth = obj.DateOfBirth;
                string FBOAAdharNo;
                FBOAAdharNo = obj.AAdharCardNo;
                string FBOPANNo;
                FBOPANNo = obj.PANNo;

                // The result is always "Success" once the upload step has passed. No PAN, mobile
                // or email length check is made in this action.
                objout.result = "Success";
                objout.FBONo = "910700000311";
                objout.PurchaseLimitFromMaster = "10cc";
                string FBONo = "910700000311";
                string SponFname = "SponFname SponLname";
                string SponLname = "SponLname";
                string DistFname = "DistFname DistLname";
                string DistLname = "DistLname";
                string statename = "Statename";
                string cityname = "Cityname";
                string countryname = "CountryName";
                string mobile1 = "9000000000";
                string mobile2 = "6655998833";
                string Pin = "505609";
                string Email = "testuser@example.com";
                string FboSpouse = "910010010010";
                string SponEmail = "Test@gmail.com";
                string SponMobile = "3322332233";
                string SponSalutation = "MR";
                string PostalOfficeName = "Begumpet S.O";
                string sponmname = "SponMname";
                string Distmname = "DistMname";
                string Address1 = "FboAddress1";
                string FboAddress2 = "FboAddress2";
                string FboAddress3 = "FboAddress3";
                string FboAddress4 = "FboAddress4";

                string FboAdminType = "AHMEDABAD";
                string spAddress = "SponAddressSponAddressSponAddress";
                string spFname = "SponFname";
                string ddFname = "DistFname";
                string Latitude = "78.639";
                string Longitude = "60.525";
                string MailerDispatch = "203.0.113.16";

                // As in MobInsUpdFBO, an exception thrown here is caught, and it replaces the
                // "Success" result with an error text.
                CongratulateSponsorApp(FBONo, SponFname, SponLname, DistFname, DistLname, Address1, statename, cityname, countryname, mobile1, mobile2, Pin, Email, SponEmail);
                // Almost every argument is a string and they are matched by position. Swapping two
                // of them still compiles, so any change to the argument order must follow the
                // NewFBOWelcomeEmailJoiningThroughAppwithPDF12 signature exactly.
                NewFBOWelcomeEmailJoiningThroughAppwithPDF12(FboSpouse, SponFname, DistFname, DistLname, Address1, statename, cityname, countryname, mobile1, mobile2, Pin, Email, SponEmail, SponMobile, FBoFirstname, FBOMothMaidenName, FBOMaritalStatus, FBOAddress, FBODateofBirth, FBOAAdharNo, FBOPANNo, SponLname, FBONo, FBOSalutation, SponSalutation, PostalOfficeName, sponmname, Distmname, Address1, FboAddress2, FboAddress3, FboAddress4, spAddress, spFname, ddFname, FboAdminType, Latitude, Longitude, MailerDispatch);
            }
            catch (Exception ex)
            {
                objout.result = "Error occured" + ex.Message;
            }
            return objout;
        }


        /// <summary>
        /// Reads an existing registration through CommonService.MOBGETRegistation. On "Success" it
        /// returns FBONo and sends the sponsor message and the PDF18 welcome mail, using only
        /// values from the returned row and not from the request. PurchaseLimitFromMaster is not
        /// set by this action.
        /// </summary>
        [HttpPost]
        [Route("MOBGETRegistation")]

        [AccessTokenAuthorization(true)]
        public MobInsUpdFBOOutput MOBGETRegistation(MobInsUpdFBOIn obj)
        {

            MobInsUpdFBOOutput objout = new MobInsUpdFBOOutput();
            try
            {
                DataSet ds = SSDal.SSDal.Instance.CommonService.MOBGETRegistation(GetEnvironment,obj);

                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    objout.result = ds.Tables[0].Rows[0]["result"].ToString();

                    // This is the same case-sensitive "Success" test as in the other actions. Any
                    // other value clears FBONo and sends no messages.
                    if (ds.Tables[0].Rows[0]["result"].ToString() == "Success")
                    {
                        objout.FBONo = ds.Tables[0].Rows[0]["FBONo"].ToString();

                        string FBONo = ds.Tables[0].Rows[0]["FBONo"].ToString();
                        // As in MobInsUpdFBO, the sponsor and distributor "Fname" locals carry the
                        // full name, first and last. The spFname and ddFname locals below keep the
                        // first name alone.
                        string SponFname = (ds.Tables[0].Rows[0]["SponFname"].ToString()) + " " + (ds.Tables[0].Rows[0]["SponLname"].ToString());
                        string SponLname = (ds.Tables[0].Rows[0]["SponLname"].ToString());
                        string DistFname = (ds.Tables[0].Rows[0]["DistFname"].ToString()) + " " + (ds.Tables[0].Rows[0]["DistLname"].ToString());
                        string DistLname = (ds.Tables[0].Rows[0]["DistLname"].ToString());
                        string statename = (ds.Tables[0].Rows[0]["Statename"].ToString());
                        string cityname = (ds.Tables[0].Rows[0]["Cityname"].ToString());
                        string countryname = (ds.Tables[0].Rows[0]["CountryName"].ToString());
                        string mobile1 = (ds.Tables[0].Rows[0]["Mobile1"].ToString());
                        string mobile2 = (ds.Tables[0].Rows[0]["Mobile2"].ToString());
                        string Pin = (ds.Tables[0].Rows[0]["PinCode"].ToString());
                        string Email = (ds.Tables[0].Rows[0]["Email"].ToString());
                        string FboSpouse = (ds.Tables[0].Rows[0]["FBOSpouseId"].ToString());
                        string SponEmail = (ds.Tables[0].Rows[0]["SponEmail"].ToString());
                        string SponMobile = (ds.Tables[0].Rows[0]["SponMobile"].ToString());
                        string SponSalutation = (ds.Tables[0].Rows[0]["SponSalutation"].ToString());
                        string PostalOfficeName = (ds.Tables[0].Rows[0]["PostalOfficeName"].ToString());
                        string sponmname = ds.Tables[0].Rows[0]["SponMname"].ToString();
                        string Distmname = ds.Tables[0].Rows[0]["DistMname"].ToString();
                        string Address1 = (ds.Tables[0].Rows[0]["FboAddress1"].ToString());
                        string FboAddress2 = (ds.Tables[0].Rows[0]["FboAddress2"].ToString());
                        string FboAddress3 = (ds.Tables[0].Rows[0]["FboAddress3"].ToString());
                        string FboAddress4 = (ds.Tables[0].Rows[0]["FboAddress4"].ToString());
                        string spAddress = (ds.Tables[0].Rows[0]["SponAddress"].ToString());
                        string spFname = (ds.Tables[0].Rows[0]["SponFname"].ToString());
                        string ddFname = (ds.Tables[0].Rows[0]["DistFname"].ToString());
                        string MailerDispatch = (ds.Tables[0].Rows[0]["MailerDispatch"].ToString());

                        //For Registartion design
                        string FBOSalutation = (ds.Tables[0].Rows[0]["FBOSalutation"].ToString());
                        string FBOMotherMaidenName = (ds.Tables[0].Rows[0]["FBOMotherMaidenName"].ToString());
                        string FBODateOfBirth = (ds.Tables[0].Rows[0]["FBODateOfBirth"].ToString());
                        string FBOAAdharCardNo = (ds.Tables[0].Rows[0]["FBOAAdharCardNo"].ToString());
                        string FBOPANNo = (ds.Tables[0].Rows[0]["FBOPANNo"].ToString());
                        string FBOLatitude = (ds.Tables[0].Rows[0]["FBOLatitude"].ToString());
                        string FBOLongitude = (ds.Tables[0].Rows[0]["FBOLongitude"].ToString());
                        string FBOIpAddress = (ds.Tables[0].Rows[0]["FBOIpAddress"].ToString());
                        string FBoCreatedDate = (ds.Tables[0].Rows[0]["FBoCreatedDate"].ToString());
                        // The value goes through ToString, so a DBNull column becomes "" and
                        // Convert.ToInt32 throws FormatException, which is reported through the
                        // catch. The nullable variable is always assigned a number, so the
                        // comparisons below never see null.
                        int? FBOMaritalStatus = Convert.ToInt32(ds.Tables[0].Rows[0]["FBOMaritalStatus"].ToString());
                        string MaritalStatus = "";
                        if (FBOMaritalStatus == 1)
                        {
                            MaritalStatus = "Single";
                        }
                        else if (FBOMaritalStatus == 2)
                        {
                            MaritalStatus = "Married";
                        }
                        else
                        {
                            // The database codes follow the 1 = "Single", 2 = "Married" scheme of
                            // MobInsUpdFBO. Any other code gives a single space rather than an
                            // empty string.
                            MaritalStatus = " ";
                        }

                        // Both notification calls run only after the Success check. If the first
                        // one throws, the PDF18 call is skipped and result becomes an error text.
                        CongratulateSponsorApp(FBONo, SponFname, SponLname, DistFname, DistLname, Address1, statename, cityname, countryname, mobile1, mobile2, Pin, Email, SponEmail);
                        // Unlike the PDF12 call in MobInsUpdFBOTest, this one takes the database's
                        // marital-status text, coordinates, IP address and creation date. It has
                        // no separate full-name or joined-address argument, and the argument order
                        // must match the NewFBOWelcomeEmailJoiningThroughAppwithPDF18 signature
                        // position by position.
                        NewFBOWelcomeEmailJoiningThroughAppwithPDF18(FboSpouse, SponFname, DistFname, DistLname, Address1, statename, cityname, countryname, mobile1, mobile2, Pin, Email, SponEmail, SponMobile, FBOMotherMaidenName, MaritalStatus, FBODateOfBirth, FBOAAdharCardNo, FBOPANNo, SponLname, FBONo, FBOSalutation, SponSalutation, PostalOfficeName, sponmname, Distmname, Address1, FboAddress2, FboAddress3, FboAddress4, spAddress, spFname, ddFname, MailerDispatch, FBOLatitude, FBOLongitude, FBOIpAddress, FBoCreatedDate);

                    }
                    else
                    {
                        objout.FBONo = "";
                    }
                }

            }
            catch (Exception ex)
            {
                // This catches failures from the data layer, from the column reads, from the Int32
                // conversion and from either notification call alike.
                objout.result = "Error occured" + ex.Message;
            }
            return objout;
        }
    }

}
