/*
 * Web API actions for courier tracking, courier webhooks, app version lookup, a sample mobile
 * registration, guest and regenerated JWT tokens, and logout, plus helpers that read the
 * Authorization header. Tracking posts an order id to a configured courier endpoint, filters the
 * returned scans against a list in Common.json and marks progress stages up to the current one.
 * The sample registration calls the data layer. When the first row reports Success, it passes that
 * row's columns to a method that fills an XML email template and a PDF form, then mails the
 * flattened PDF. Token and logout actions take the client IP from X-Forwarded-For, fall back to
 * REMOTE_ADDR, and record it through CommonService.LogOut.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Xml.Linq;
using SyneLin.Filters;
using SyneLin.Helpers;
using SyneLin.Models;
using SSDal;


namespace SyneLin.Controllers
{
    public partial class CommonController : ApiController
    {
        /// <summary>
        /// Decrypts an order id from the request, asks the courier endpoint for its shipment
        /// details and returns them as CourierDetails; failures come back as a Status value
        /// ("Failed" or the service's own status) instead of an HTTP error.
        /// </summary>
        [HttpPost]
        [Route("GetCourierTracking")]
        [AccessTokenAuthorization(true)]
        public CourierDetails GetCourierTracking(EncParam encInfo)
        {
            int count = 0;
            string orderId = string.Empty;
            string url = string.Empty;
            string userName = string.Empty;
            string password = string.Empty;
            string TrackingStatusToRemove = string.Empty;
            // Request body fields sent as JSON: username, password and order_id.
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            CourierDetails objCourierDetails = new CourierDetails();
            // Stays an empty list when the response has no scan array, so CourierTrackerDetail is
            // not null on the success path.
            List<ScanDetail> results = new List<ScanDetail>();

            try
            {
                // Common.json beside the app supplies the ordered list of progress stages
                // (currentStatus) and the scan details to hide (TrackingStatusToRemove); a missing
                // file or key throws into the catch below.
                var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Common.json");
                JObject jsonObj = JObject.Parse(File.ReadAllText(filePath));
                var currStatusArray = JsonConvert.DeserializeObject<List<CurrentStatus>>(jsonObj["currentStatus"].ToString());
                var unWantedStatuses = JsonConvert.DeserializeObject<List<string>>(jsonObj["TrackingStatusToRemove"].ToString());
                // Util.GetObject turns the encrypted parameter into the plain order id string.
                orderId = Util.GetObject<string>(encInfo);
                url = ConfigurationManager.AppSettings["ShipWayURL"] + "getOrderShipmentDetails";
                userName = ConfigurationManager.AppSettings["ShipWayUserName"];
                password = ConfigurationManager.AppSettings["ShipWayPassword"];
                TrackingStatusToRemove = ConfigurationManager.AppSettings["TrackingStatusToRemove"];
                using (HttpClient httpClient = new HttpClient())
                {
                    dictionary.Add("username", userName);
                    dictionary.Add("password", password);
                    dictionary.Add("order_id", orderId);

                    // Credentials travel inside the JSON body, not in request headers.
                    var content = new StringContent(JsonConvert.SerializeObject(dictionary), Encoding.UTF8, "application/json");

                    // Blocks on the async calls with .Result, so the action runs synchronously.
                    HttpResponseMessage response = httpClient.PostAsync(url, content).Result;
                    if (response.IsSuccessStatusCode)
                    {

                        var responseContent = response.Content.ReadAsStringAsync().Result;
                        ShipWay shipWay = JsonConvert.DeserializeObject<ShipWay>(responseContent);
                        // If shipWay is null, the else branch reads shipWay.status and throws; the
                        // catch then returns Failed with the exception message.
                        if (shipWay != null && shipWay.response != null)
                        {
                            if (shipWay.status == "Success")
                            {
                                if (shipWay.response.scan != null)
                                {
                                    // Keeps only scans with a non-empty status_detail that is not
                                    // in the Common.json removal list; List.Contains compares
                                    // exactly and case-sensitively.
                                    results = shipWay.response.scan.Where(c => !string.IsNullOrEmpty(c.status_detail) && !unWantedStatuses.Contains(c.status_detail)).ToList();
                                }
                                objCourierDetails.Status = shipWay.status;
                                objCourierDetails.CourierTrackerDetail = results;
                                objCourierDetails.Awbno = shipWay.response.awbno;
                                objCourierDetails.Carrier = shipWay.response.carrier;
                                objCourierDetails.CurrentStatus = shipWay.response.current_status;
                                if (shipWay.response.extra_fields!= null)
                                {
                                    // Without extra_fields, ExpectedDeliveryDate is left at its
                                    // default.
                                    objCourierDetails.ExpectedDeliveryDate = shipWay.response.extra_fields.expected_delivery_date;
                                }
                                // Finds the last stage whose text matches current_status ignoring
                                // case. Example: stages [Shipped, In Transit, Delivered] and "in
                                // transit" give count 1. If nothing matches, count stays 0. A null
                                // current_status throws here and ends in the catch.
                                for (int i = 0; i < currStatusArray.Count; i++)
                                {
                                    if (currStatusArray[i].Text.ToLower() == shipWay.response.current_status.ToLower())
                                    {
                                        count = i;
                                    }
                                }


                                // Marks every stage up to and including count as reached; with
                                // count 1 the first two stages get Status true and Delivered stays
                                // false.
                                for (int i = 0; i <= count; i++)
                                {
                                    currStatusArray[i].Status = true;
                                }


                                // The list is freshly deserialized from the file on each request,
                                // so these flags do not carry over between calls.
                                objCourierDetails.currentStatuses = currStatusArray;
                            }
                            else
                            {
                                objCourierDetails.Status = shipWay.status;
                            }


                        }
                        else
                        {
                            objCourierDetails.Status = shipWay.status;
                        }


                    }
                    else
                    {
                        objCourierDetails.Status = "Failed";
                    }
                }
                return objCourierDetails;
            }
            catch (Exception ex)
            {
                // Any exception, including JSON parse errors and network failures, becomes a
                // Failed result carrying ex.Message rather than an HTTP error.
                objCourierDetails.Status = "Failed";
                objCourierDetails.ErrorMsg = ex.Message;
                return objCourierDetails;
            }
        }

        /// <summary>
        /// Receives courier status pushes and stores them through the data layer only when the
        /// payload's hash equals the ShipWayWebHooksPassword setting.
        /// </summary>
        [HttpPost]
        [Route("GetCourierStatusFromWebhooks")]
        [AccessTokenAuthorization(false)]
        public IHttpActionResult GetCourierStatusFromWebhooks([FromBody] WebHooks webHooks)
        {
            string password = string.Empty;
            try
            {
                password = ConfigurationManager.AppSettings["ShipWayWebHooksPassword"];
                // A body that binds to null returns 404 Not Found.
                if (webHooks != null)
                {
                    // Exact, case-sensitive string match; a mismatch still answers 200 OK, only
                    // with the body "Invalid Password".
                    if (webHooks.hash == password)
                    {
                        // The whole payload is serialized back to JSON and handed to the data
                        // layer together with the typed object.
                        string strInputJSON = JsonConvert.SerializeObject(webHooks);
                        SSDal.SSDal.Instance.CommonService.GetCourierStatusFromWebhooks(GetEnvironment, webHooks, strInputJSON);
                        return Ok("Success");
                    }
                    else
                    {
                        return Ok("Invalid Password");
                    }
                }
                else
                    return NotFound();
            }
            catch (Exception ex)
            {
                // Errors become a 500 whose reason phrase carries the exception message.
                HttpResponseMessage response = new HttpResponseMessage()
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(response);
            }
        }

        /// <summary>
        /// Returns the app version record read from the data layer.
        /// </summary>
        [HttpGet]
        [Route("GetSystemVersion")]
        [AccessTokenAuthorization(false)]
        public IHttpActionResult GetSystemVersion()
        {
            try
            {
                ForceUpdate systemVersion = new ForceUpdate();
                DataTable dt = SSDal.SSDal.Instance.CommonService.GetSystemVersion(GetEnvironment);
                // Only the first row is read; with no rows an empty ForceUpdate with unset
                // properties is returned with 200 OK.
                if (dt.Rows.Count > 0)
                {
                    DataRow objDR = dt.Rows[0];
                    // Each column is read by name and converted with ToString, so a DBNull value
                    // becomes an empty string; a missing column throws and yields a 500.
                    systemVersion.RowID = objDR["rowId"].ToString();
                    systemVersion.iOS = objDR["iOS"].ToString();
                    systemVersion.Android = objDR["android"].ToString();
                    systemVersion.PelleNix = objDR["pelleNix"].ToString();
                    systemVersion.ERP = objDR["erp"].ToString();
                    systemVersion.POS = objDR["pos"].ToString();
                    systemVersion.ReleaseDate = objDR["releaseDate"].ToString();
                    systemVersion.Status = objDR["status"].ToString();
                    systemVersion.iOSVersionUpdateMessage = objDR["iOSVersionUpdateMessage"].ToString();
                    systemVersion.AndroidVersionUpdateMessage = objDR["androidVersionUpdateMessage"].ToString();
                }
                return Ok(systemVersion);
            }
            catch (Exception ex)
            {
                HttpResponseMessage response = new HttpResponseMessage()
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(response);
            }
        }

        /// <summary>
        /// Registers a member through the data layer's MOBGETRegistation and, on success, builds
        /// and sends the welcome email with the filled PDF form.
        /// </summary>
        [HttpPost]
        [Route("SampleMOBGETRegistation")]
        [AccessTokenAuthorization(false)]
        public MobInsUpdFBOOutput SampleMOBGETRegistation(MobInsUpdFBOIn obj)
        {
            MobInsUpdFBOOutput objMobInsUpdFBOOutput = new MobInsUpdFBOOutput();
            try
            {
                // A data set with no tables or an empty first table returns an output whose result
                // and FBONo are left unset.
                DataSet ds = SSDal.SSDal.Instance.CommonService.MOBGETRegistation(GetEnvironment, obj);
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // The output carries whatever result string the procedure returned; only
                        // the exact value "Success" continues to the email step.
                        objMobInsUpdFBOOutput.result = ds.Tables[0].Rows[0]["result"].ToString();
                        if (ds.Tables[0].Rows[0]["result"].ToString() == "Success")
                        {
                            objMobInsUpdFBOOutput.FBONo = ds.Tables[0].Rows[0]["FBONo"].ToString();


                          // NEW FBO WELCOME EMAIL-joining through App

                            string FBONo = ds.Tables[0].Rows[0]["FBONo"].ToString();
                            // SponFname and DistFname hold the full "first last" name, while
                            // sponfirstname and DistFirstname below hold the first name alone; the
                            // template placeholders get the full names and the PDF name fields get
                            // the first names.
                            string SponFname = ds.Tables[0].Rows[0]["SponFname"].ToString() + " " + ds.Tables[0].Rows[0]["SponLname"].ToString();

                            string SponLname = ds.Tables[0].Rows[0]["SponLname"].ToString();
                            string DistFname = ds.Tables[0].Rows[0]["DistFname"].ToString() + " " + ds.Tables[0].Rows[0]["DistLname"].ToString();
                            string DistLname = ds.Tables[0].Rows[0]["DistLname"].ToString();
                            string Statename = ds.Tables[0].Rows[0]["Statename"].ToString();
                            string Cityname = ds.Tables[0].Rows[0]["Cityname"].ToString();
                            string CountryName = ds.Tables[0].Rows[0]["CountryName"].ToString();
                            string Mobile1 = ds.Tables[0].Rows[0]["Mobile1"].ToString();
                            string Mobile2 = ds.Tables[0].Rows[0]["Mobile2"].ToString();
                            string PinCode = ds.Tables[0].Rows[0]["PinCode"].ToString();
                            string Email = ds.Tables[0].Rows[0]["Email"].ToString();
                            string FBOSpouseId = ds.Tables[0].Rows[0]["FBOSpouseId"].ToString();
                            string SponEmail = ds.Tables[0].Rows[0]["SponEmail"].ToString();
                            string SponMobile = ds.Tables[0].Rows[0]["SponMobile"].ToString();
                            string smothermedian = ds.Tables[0].Rows[0]["FBOMotherMaidenName"].ToString();
                            string Salutations = ds.Tables[0].Rows[0]["FBOSalutation"].ToString();
                            string SponSalutation = ds.Tables[0].Rows[0]["SponSalutation"].ToString();

                            string PostalOfficeName = ds.Tables[0].Rows[0]["PostalOfficeName"].ToString();

                            string SponMname = ds.Tables[0].Rows[0]["SponMname"].ToString();
                            string DistMname = ds.Tables[0].Rows[0]["DistMname"].ToString();



                            string FboAddress1 = ds.Tables[0].Rows[0]["FboAddress1"].ToString();
                            string FboAddress2 = ds.Tables[0].Rows[0]["FboAddress2"].ToString();
                            string FboAddress3 = ds.Tables[0].Rows[0]["FboAddress3"].ToString();
                            string FboAddress4 = ds.Tables[0].Rows[0]["FboAddress4"].ToString();
                            string SponAddress = ds.Tables[0].Rows[0]["SponAddress"].ToString();
                            string sponfirstname = ds.Tables[0].Rows[0]["SponFname"].ToString();
                            string DistFirstname = ds.Tables[0].Rows[0]["DistFname"].ToString();
                            string MailerDispatch = ds.Tables[0].Rows[0]["MailerDispatch"].ToString();

                            string sDateOfBirth = ds.Tables[0].Rows[0]["FBODateOfBirth"].ToString();
                            string SAAdharCardNo = ds.Tables[0].Rows[0]["FBOAAdharCardNo"].ToString();
                            string sPANNo = ds.Tables[0].Rows[0]["FBOPANNo"].ToString();
                          
                            string Latitude = ds.Tables[0].Rows[0]["FBOLatitude"].ToString();
                            string Longitude = ds.Tables[0].Rows[0]["FBOLongitude"].ToString();
                            string IpAddress = ds.Tables[0].Rows[0]["FBOIpAddress"].ToString();
                            string FBoCreatedDate = ds.Tables[0].Rows[0]["FBoCreatedDate"].ToString();



                            // Convert.ToInt32 throws on an empty or non-numeric value; 1 maps to
                            // Single, 2 to Married and any other number to a single space.
                            int? SMaritalStatus = Convert.ToInt32(ds.Tables[0].Rows[0]["FBOMaritalStatus"].ToString());

                            string smaritalstatus = "";
                            if (SMaritalStatus == 1)
                            {
                                smaritalstatus = "Single";
                            }
                            else if (SMaritalStatus == 2)
                            {
                                smaritalstatus = "Married";
                            }
                            else
                                smaritalstatus = " ";



                            // Because result is already "Success" here, an exception raised while
                            // building or sending the email is caught below without changing
                            // result, and the caller still receives Success and the FBONo.
                            SampleNewFBOWelcomeEmailJoiningThroughAppwithPDF18(FBOSpouseId, SponFname, DistFname, DistLname, FboAddress1, Statename, Cityname, CountryName, Mobile1, Mobile2, PinCode, Email, SponEmail, SponMobile, smothermedian, smaritalstatus, sDateOfBirth, SAAdharCardNo, sPANNo, SponLname, FBONo, Salutations, SponSalutation, PostalOfficeName, SponMname, DistMname, FboAddress1, FboAddress2, FboAddress3, FboAddress4, SponAddress, sponfirstname, DistFirstname, MailerDispatch, Latitude, Longitude, IpAddress, FBoCreatedDate);



                        }
                        else
                        {
                            // Non-success results return an empty FBONo.
                            objMobInsUpdFBOOutput.FBONo = "";
                        }


                    }


                }

            }
            catch (Exception ex)
            {
                // Only a result that is not yet Success gets the error text, so failures in the
                // data call or while reading the first row are reported, prefixed with "Error
                // occured".
                if (objMobInsUpdFBOOutput.result != "Success")
                    objMobInsUpdFBOOutput.result = "Error occured" + ex.Message;
            }

            return (objMobInsUpdFBOOutput);


        }


        /// <summary>
        /// Fills the welcome email template and the registration PDF form from the given values,
        /// mails the PDF to a fixed recipient and returns the email body; parse and I/O errors
        /// propagate to the caller.
        /// </summary>
        public IHttpActionResult SampleNewFBOWelcomeEmailJoiningThroughAppwithPDF18(String FBOSpouseId, String SponFname, String DistFname, String DistLname, String Address1, String Statename, String Cityname, String CountryName, String
               Mobile1, String Mobile2, String PinCode, String Email, String SponEmail,
               String SponMobile, String smothermedian, String SMaritalStatus, String sDateOfBirth, String SAAdharCardNo, String sPANNo, String SponLname, String FBONo, String Salutations, String SponSalutation, String PostalOfficeName, String SponMname, String DistMname, String FboAddress1, String FboAddress2, String FboAddress3, String FboAddress4,
               String SponAddress, String sponfirstname, String DistFirstname, String MailerDispatch, String Latitude, String Longitude, String IpAddress, String FBoCreatedDate)
        {

            string EmailTextBody = "";
            // The template file is loaded fresh per call, so replacing node values below changes
            // only this in-memory copy.
            var doc = System.Xml.Linq.XDocument.Load(System.Web.Hosting.HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
            // Deferred LINQ query: it runs in the loop below, after placeholder replacement, so
            // the description it reads already contains the substituted values.
            var templateData = from template in doc.Descendants("EmailTemplates").Descendants("NewFBOWelcomeEmailJoiningThroughApp") select template;


            // Searches every CDATA node in the file, not just the chosen template. It replaces a
            // node only when its entire content is a single listed placeholder such as @FBONo.
            // Placeholders embedded in longer text, or not handled below, stay as they are.
            var cdataNodes = doc.DescendantNodes().OfType<System.Xml.Linq.XCData>();
            foreach (var node in cdataNodes)
            {
                if (node.ToString() == "<![CDATA[@FBOSpouseId]]>")
                {
                    node.Value = FBOSpouseId;
                }
                if (node.ToString() == "<![CDATA[@SponFname]]>")
                {
                    node.Value = SponFname;
                }
                if (node.ToString() == "<![CDATA[@DistFname]]>")
                {
                    node.Value = DistFname;
                }
                if (node.ToString() == "<![CDATA[@Address1]]>")
                {
                    // Address1 receives FboAddress1, which the caller passes twice.
                    node.Value = Address1;
                }
                if (node.ToString() == "<![CDATA[@Statename]]>")
                {
                    node.Value = Statename;
                }
                if (node.ToString() == "<![CDATA[@Cityname]]>")
                {
                    node.Value = Cityname;
                }
                if (node.ToString() == "<![CDATA[@CountryName]]>")
                {
                    node.Value = CountryName;
                }
                if (node.ToString() == "<![CDATA[@Mobile1]]>")
                {
                    node.Value = Mobile1;
                }
                if (node.ToString() == "<![CDATA[@Mobile2]]>")
                {
                    node.Value = Mobile2;
                }
                if (node.ToString() == "<![CDATA[@PinCode]]>")
                {
                    node.Value = PinCode;
                }
                if (node.ToString() == "<![CDATA[@Email]]>")
                {
                    node.Value = Email;
                }
                if (node.ToString() == "<![CDATA[@SponEmail]]>")
                {
                    node.Value = SponEmail;
                }
                if (node.ToString() == "<![CDATA[@SponMobile]]>")
                {
                    node.Value = SponMobile;
                }

                if (node.ToString() == "<![CDATA[@FBONo]]>")
                {
                    node.Value = FBONo;
                }



            }


            // If several matching templates exist, the last one's description wins; a missing
            // description element yields null.
            foreach (var ele in templateData)
            {

                EmailTextBody = (string)ele.Element("description");


            }


            using (var MemoryStream = new MemoryStream())
            {
                // pdfTemplate is read from the class; the stamper writes the filled copy into the
                // memory stream.
                var pdfReader = new iTextSharp.text.pdf.PdfReader(pdfTemplate);
                iTextSharp.text.pdf.PdfStamper Stamper = new iTextSharp.text.pdf.PdfStamper(pdfReader, MemoryStream);

                var Fields = Stamper.AcroFields;

                // Dates are parsed with Convert.ToDateTime under the current culture, and an
                // unparseable value throws. Day and month are not zero-padded; for example, 5
                // March 2020 gives "5", "3" and "2020".
                DateTime dt1 = Convert.ToDateTime(FBoCreatedDate.ToString());
                string FBODateDD = dt1.Day.ToString();
                string FBODateMM = dt1.Month.ToString();
                string FBODateYYYY = dt1.Year.ToString();

                DateTime dt2 = Convert.ToDateTime(sDateOfBirth.ToString());
                string dobdd = dt2.Day.ToString();
                string dbmm = dt2.Month.ToString();
                string dbyyyy = dt2.Year.ToString();





                // Each text field gets its font size before its value so the generated appearance
                // uses that size; most are 10 points, and the geolocation, IP and timestamp fields
                // are 6.
                Stamper.AcroFields.SetFieldProperty("Applicant_Title", "textsize", 10f, null);
                Fields.SetField("Applicant_Title", Salutations);


                Stamper.AcroFields.SetFieldProperty("Dt_Join_YYYY", "textsize", 10f, null);
                Fields.SetField("Dt_Join_YYYY", FBODateYYYY);




                Stamper.AcroFields.SetFieldProperty("Dt_Join_DD", "textsize", 10f, null);
                Fields.SetField("Dt_Join_DD", FBODateDD);


                Stamper.AcroFields.SetFieldProperty("SponsorAddress", "textsize", 10f, null);
                Fields.SetField("SponsorAddress", SponAddress);

                Stamper.AcroFields.SetFieldProperty("AddressLN2", "textsize", 10f, null);
                // The two parts are joined with no separator, so "Block A" and "Sector 5" become
                // "Block ASector 5".
                Fields.SetField("AddressLN2", FboAddress3 + FboAddress4);


                // Shared ZapfDingbats font for the marker fields that follow.
                iTextSharp.text.pdf.BaseFont bfZapfDingbats = iTextSharp.text.pdf.BaseFont.CreateFont("ZapfDingbats", "ZapfDingbats", false);


                // For each marker field, size and font are set and the field regenerated so the
                // new font applies, then the value "4" is written in that font.
                Fields.SetFieldProperty("chkEmail", "textsize", 7f, null);
                Fields.SetFieldProperty("chkEmail", "textfont", bfZapfDingbats, null);
                Fields.RegenerateField("chkEmail");
                Fields.SetField("chkEmail", "4");



                Fields.SetFieldProperty("chkPAN", "textsize", 7f, null);
                Fields.SetFieldProperty("chkPAN", "textfont", bfZapfDingbats, null);
                Fields.RegenerateField("chkPAN");
                Fields.SetField("chkPAN", "4");


                // The alternate-contact marker is drawn only when a second mobile number exists;
                // otherwise the field gets a blank space.
                if (Mobile2 != "")
                {

                    Fields.SetFieldProperty("chkAltCnt", "textsize", 7f, null);
                    Fields.SetFieldProperty("chkAltCnt", "textfont", bfZapfDingbats, null);
                    Fields.RegenerateField("chkAltCnt");
                    Fields.SetField("chkAltCnt", "4");

                }
                else
                {
                    Fields.SetField("chkAltCnt", " ");
                }


                Fields.SetFieldProperty("chkMobile", "textsize", 7f, null);
                Fields.SetFieldProperty("chkMobile", "textfont", bfZapfDingbats, null);
                Fields.RegenerateField("chkMobile");
                Fields.SetField("chkMobile", "4");

                Fields.SetFieldProperty("chkConfirm", "textsize", 7f, null);
                Fields.SetFieldProperty("chkConfirm", "textfont", bfZapfDingbats, null);
                Fields.RegenerateField("chkConfirm");
                Fields.SetField("chkConfirm", "4");


                Stamper.AcroFields.SetFieldProperty("SponsorFBOID", "textsize", 10f, null);
                Fields.SetField("SponsorFBOID", FBOSpouseId);



                Stamper.AcroFields.SetFieldProperty("SponserEmail", "textsize", 10f, null);
                Fields.SetField("SponserEmail", SponEmail);

                Stamper.AcroFields.SetFieldProperty("Email", "textsize", 10f, null);
                Fields.SetField("Email", Email);


                Stamper.AcroFields.SetFieldProperty("Applicant_LastName", "textsize", 10f, null);
                Fields.SetField("Applicant_LastName", DistLname);


                Stamper.AcroFields.SetFieldProperty("SponsorMobile", "textsize", 10f, null);
                Fields.SetField("SponsorMobile", SponMobile);



                Stamper.AcroFields.SetFieldProperty("GeoLocation", "textsize", 6f, null);
                // Renders as "(Lat,Lag):(" followed by the raw latitude and longitude strings
                // joined by a comma.
                Fields.SetField("GeoLocation", "(Lat,Lag):(" + Latitude + "," + Longitude + ")");

                Stamper.AcroFields.SetFieldProperty("PostalCode", "textsize", 10f, null);
                Fields.SetField("PostalCode", PinCode);

                Stamper.AcroFields.SetFieldProperty("SponsorTitle", "textsize", 10f, null);
                Fields.SetField("SponsorTitle", SponSalutation);


                Stamper.AcroFields.SetFieldProperty("Dt_Join_MM", "textsize", 10f, null);
                Fields.SetField("Dt_Join_MM", FBODateMM);


                Stamper.AcroFields.SetFieldProperty("DOB_MM", "textsize", 10f, null);
                Fields.SetField("DOB_MM", dbmm);

                Stamper.AcroFields.SetFieldProperty("Maritial Status", "textsize", 10f, null);
                Fields.SetField("Maritial Status", SMaritalStatus);


                Stamper.AcroFields.SetFieldProperty("DOB_YYYY", "textsize", 10f, null);
                Fields.SetField("DOB_YYYY", dbyyyy);



                Stamper.AcroFields.SetFieldProperty("IPAddress", "textsize", 6f, null);
                Fields.SetField("IPAddress", "IP:" + IpAddress);


                Stamper.AcroFields.SetFieldProperty("State", "textsize", 10f, null);
                Fields.SetField("State", Statename);

                Stamper.AcroFields.SetFieldProperty("SponsorFirstName", "textsize", 10f, null);
                Fields.SetField("SponsorFirstName", sponfirstname);

                Stamper.AcroFields.SetFieldProperty("SponsorLastName", "textsize", 10f, null);
                Fields.SetField("SponsorLastName", SponLname);


                Stamper.AcroFields.SetFieldProperty("Nationality", "textsize", 10f, null);
                Fields.SetField("Nationality", CountryName);

                Stamper.AcroFields.SetFieldProperty("PostalOffice", "textsize", 10f, null);
                Fields.SetField("PostalOffice", PostalOfficeName);


                Stamper.AcroFields.SetFieldProperty("Submission_DtTime", "textsize", 6f, null);
                // Uses the creation date, formatted with the current culture's default DateTime
                // format.
                Fields.SetField("Submission_DtTime", "DTS:" + dt1.ToString());

                Stamper.AcroFields.SetFieldProperty("Mothers Maiden Name", "textsize", 10f, null);
                Fields.SetField("Mothers Maiden Name", smothermedian);

                Stamper.AcroFields.SetFieldProperty("Mailer Dispatch Mode", "textsize", 10f, null);
                Fields.SetField("Mailer Dispatch Mode", MailerDispatch);



                Stamper.AcroFields.SetFieldProperty("AddressLN1", "textsize", 10f, null);
                Fields.SetField("AddressLN1", FboAddress2);

                Stamper.AcroFields.SetFieldProperty("Address", "textsize", 10f, null);
                Fields.SetField("Address", FboAddress1);

                Stamper.AcroFields.SetFieldProperty("PAN", "textsize", 10f, null);
                Fields.SetField("PAN", sPANNo);


                Stamper.AcroFields.SetFieldProperty("Applicant_F_M_Name", "textsize", 10f, null);
                Fields.SetField("Applicant_F_M_Name", DistFirstname);

                Stamper.AcroFields.SetFieldProperty("Mobile", "textsize", 10f, null);
                Fields.SetField("Mobile", Mobile1);

                Stamper.AcroFields.SetFieldProperty("FBOID", "textsize", 10f, null);
                Fields.SetField("FBOID", FBONo);

                Stamper.AcroFields.SetFieldProperty("Alt Contact", "textsize", 10f, null);
                Fields.SetField("Alt Contact", Mobile2);

                Stamper.AcroFields.SetFieldProperty("City", "textsize", 10f, null);
                Fields.SetField("City", Cityname);

                Stamper.AcroFields.SetFieldProperty("DOB_DD", "textsize", 10f, null);
                Fields.SetField("DOB_DD", dobdd);

                // Flattening turns the filled fields into static page content, so the attached PDF
                // can no longer be edited as a form.
                Stamper.FormFlattening = true;
                Stamper.AcroFields.GenerateAppearances = true;
                // The stamper must be closed before the stream is read; reading earlier would
                // return an incomplete PDF.
                Stamper.Close();
                byte[] pdfBytes = MemoryStream.ToArray(); // converting the updated pdf fields in bytes and sending as attachement bytes

                MemoryStream.Close();

                EmailData objEmail = new EmailData();
                objEmail.To = "test.user@mailhost.example";
                objEmail.Subject = "NEW FBO WELCOME EMAIL - JOINING THROUGH APP";
                // The body is the substituted template description, which is null when the
                // template has no description element.
                objEmail.MailBody = EmailTextBody;
                SMTPSettings smtpSetting = SetSMTPAloeLoginSettings();
                SendMail_SOLSANIXAppRegi(smtpSetting, objEmail, pdfBytes); //This will Send Mail
            }

            // The caller in this file ignores this result.
            return Ok(EmailTextBody);



        }




        /// <summary>
        /// Issues a JWT for an anonymous guest, tied to the client IP with UserId set to the guest
        /// login constant; this action carries no AccessTokenAuthorization attribute.
        /// </summary>
        [HttpGet]
        [Route("GenerateGuestAuthToken")]
        public IHttpActionResult GenerateGuestJWTAuthToken()
        {
            var token = string.Empty;
            try
            {

                UserInfo userInfo = new UserInfo();
                // X-Forwarded-For is used as sent, so it may hold a comma-separated chain;
                // REMOTE_ADDR is the fallback when the header is absent or empty.
                userInfo.IpAddress = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (string.IsNullOrEmpty(userInfo.IpAddress))
                {
                    userInfo.IpAddress = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                }
                userInfo.UserId = Constants.LoginAs.Guest;
                token = _jwtTokenGenerator.GenerateJwtToken(userInfo);
                return Ok(token);
            }

            catch(Exception ex)
            {
                // Any failure returns a bare 500 with no detail.
                return InternalServerError();
            }
           
        }

        /// <summary>
        /// Records a logout through the data layer and answers "Success", or "Failure" when no IP
        /// can be determined.
        /// </summary>
        [HttpPost]
        [Route("Logout")]
        public IHttpActionResult Logout(UserInfo userInfo)
        {
            try
            {
                string ip = string.Empty;
                // For the PelleNix login type the IP comes from the request itself; for every
                // other type it is taken from the posted body.
                if (userInfo.LoginAs == Constants.LoginAs.PelleNix)
                {
                    ip = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                    if (string.IsNullOrEmpty(ip))
                    {
                        ip = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                    }
                }
                else
                {
                    ip = userInfo.IpAddress;
                }

                // An empty IP skips the data-layer call. A null userInfo throws and returns 500.
                if (!string.IsNullOrEmpty(ip))
                {
                    // Passes null as the last argument, where RegenerateToken passes the new
                    // token's signature.
                    SSDal.SSDal.Instance.CommonService.LogOut(GetEnvironment, userInfo.UserId, ip, userInfo.LoginAs,null);
                    return Ok("Success");
                }
                return Ok("Failure");
            }
            catch(Exception ex)
            {
                return InternalServerError();
            }
        }

        /// <summary>
        /// Issues a fresh PelleNix JWT for the decrypted user id and records it through
        /// CommonService.LogOut together with the client IP.
        /// </summary>
        [HttpPost]
        [Route("RegenerateToken")]
        [AccessTokenAuthorization(false)]
        public IHttpActionResult RegenerateToken(EncParam encInfo)
        {
            try
            { 
                var input = Util.GetObject<CustLogin_Input>(encInfo);

                UserInfo userInfo = new UserInfo();
                userInfo.IpAddress = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (string.IsNullOrEmpty(userInfo.IpAddress))
                {
                    userInfo.IpAddress = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                }
                // A blank or whitespace user id becomes an empty string rather than null.
                userInfo.UserId = !string.IsNullOrWhiteSpace(input.UserId) ? input.UserId : "";
                userInfo.LoginAs = Constants.LoginAs.PelleNix;
                var token = _jwtTokenGenerator.GenerateJwtToken(userInfo);
                // A JWT has the form header.payload.signature, so index 2 is the signature segment
                // of the new token, passed with the logout record.
                SSDal.SSDal.Instance.CommonService.LogOut(GetEnvironment, userInfo.UserId, userInfo.IpAddress, userInfo.LoginAs, token.Split('.')[2]);
                return Ok(token);
            }
            catch(Exception ex)
            {
                return InternalServerError();
            }
        }
        /// <summary>
        /// Decodes one base64 segment to UTF-8 text and parses it as a JSON object into a
        /// dictionary; invalid base64 or JSON throws to the caller.
        /// </summary>
        private Dictionary<string, object> GetDecodedDictionary(string part)
        {
            byte[] dataBytes = _commonUtility.Base64Decode(part);
            string decodedString = System.Text.Encoding.UTF8.GetString(dataBytes);

            return JsonConvert.DeserializeObject<Dictionary<string, object>>(decodedString);
        }

        /// <summary>
        /// Strips the first seven characters and trims when the Authorization value contains
        /// "Bearer "; for example, "Bearer abc.def" gives "abc.def". Values without that text come
        /// back unchanged, and a missing header gives null.
        /// </summary>
        public string GetBearerToken(System.Net.Http.Headers.HttpRequestHeaders headers)
        {
            string BearerToken = GetAuthToken(headers);
            if (!string.IsNullOrWhiteSpace(BearerToken))
            {
                if (BearerToken.Contains("Bearer "))
                {
                    BearerToken = BearerToken.Substring("Bearer ".Length).Trim();
                }
            }
            return BearerToken;
        }

        public string GetAuthToken(System.Net.Http.Headers.HttpRequestHeaders headers)
        {
            string output = null;
            IEnumerable<string> values;
            // HttpHeaders lookups ignore case, so "Authorization" matches. Only the first value is
            // used, and null is returned when headers are null or the header is absent.
            if (headers != null && headers.TryGetValues("authorization", out values))
            {
                output = values.FirstOrDefault();
            }

            return output;
        }

    }
}
