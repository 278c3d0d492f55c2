/*
 * Turns stored member records into HTTP responses: a filled-in, flattened PDF registration form, a
 * saved address-proof image, and several lookups returned as the data layer gives them. Every data
 * call goes through SSDal.SSDal.Instance.CommonService and passes GetEnvironment along with the
 * request object. The PDF endpoint reads one row, stamps its columns into named fields of the form
 * loaded from pdfTemplate, and streams the result back inline. The address-proof endpoint decodes
 * a Base64 image, writes it under /RegDocs through SaveToRegDocs and returns the generated file
 * name. The EncParam endpoints share one shape: an empty Info gives 404, an exception gives 500
 * with the exception message as the reason phrase, and otherwise the data-layer result goes back
 * as 200.
 */
using SyneLin.Filters;
using iTextSharp.text.pdf;
using SSDal;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Hosting;

namespace SyneLin.Controllers
{

    public partial class CommonController : ApiController
    {
        /// <summary>
        /// Builds the registration PDF for one member number and returns it as an inline
        /// application/pdf response named after the FBONo column. Any failure, whether a missing
        /// row, a result other than "Success", an unparseable date or status, or a PDF error, ends
        /// in a 400 with no body.
        /// </summary>
        [HttpGet, Route("MOBGETRegistationDisplaypdf")]
        public HttpResponseMessage MOBGETRegistationDisplaypdf(string FBoNumber)
        {
            // The default answer is 400; it is replaced with 200 only after the PDF has been fully
            // written, so every early exit and every caught exception returns this value.
            HttpResponseMessage result = Request.CreateResponse(HttpStatusCode.BadRequest);
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.OK);
            // The data layer takes the member number wrapped in this input object, so only
            // FBoNumber is filled in.
            MobInsUpdFBOIn obj = new MobInsUpdFBOIn();
            obj.FBoNumber = FBoNumber;

            try
            {
                //Get Data from SSDAL
                var d = SSDal.SSDal.Instance.CommonService.MOBGETRegistation(GetEnvironment, obj); 

                // Only the first row of the first table is read; further rows or tables are
                // ignored.
                if (d.Tables.Count > 0 && d.Tables[0].Rows.Count > 0)
                {
                    // The stored procedure reports its own outcome in a "result" column, and the
                    // form is built only when that text is exactly "Success" (case and spaces
                    // count).
                    if (d.Tables[0].Rows[0]["result"].ToString() == "Success")
                    {
                        var FBONo = d.Tables[0].Rows[0]["FBONo"].ToString();
                            var SponsorName = d.Tables[0].Rows[0]["SponFname"].ToString() + " " + d.Tables[0].Rows[0]["SponLname"].ToString();
                            var SponsorLname = d.Tables[0].Rows[0]["SponLname"].ToString();
                            var FranchiseeName = d.Tables[0].Rows[0]["DistFname"].ToString() + " " + d.Tables[0].Rows[0]["DistLname"].ToString();
                            var FranchiseeLname = d.Tables[0].Rows[0]["DistLname"].ToString();
                            var State = d.Tables[0].Rows[0]["Statename"].ToString();
                            var City = d.Tables[0].Rows[0]["Cityname"].ToString();
                            var Country = d.Tables[0].Rows[0]["CountryName"].ToString();
                            var Mobile1 = d.Tables[0].Rows[0]["Mobile1"].ToString();
                            var Mobile2 = d.Tables[0].Rows[0]["Mobile2"].ToString();
                            var PostalCode = d.Tables[0].Rows[0]["PinCode"].ToString();
                            var Email = d.Tables[0].Rows[0]["Email"].ToString();
                            var SponsorId = d.Tables[0].Rows[0]["FBOSpouseId"].ToString();
                            var SponsorEmail = d.Tables[0].Rows[0]["SponEmail"].ToString();
                            var SponsorMobile = d.Tables[0].Rows[0]["SponMobile"].ToString();
                            var Salutation = d.Tables[0].Rows[0]["SponSalutation"].ToString();
                            var PostalOffice = d.Tables[0].Rows[0]["PostalOfficeName"].ToString();
                            var SponsorMname = d.Tables[0].Rows[0]["SponMname"].ToString();
                            var FranchiseeMName = d.Tables[0].Rows[0]["DistMname"].ToString();
                            var Address = d.Tables[0].Rows[0]["FboAddress1"].ToString();
                            var Address1 = d.Tables[0].Rows[0]["FboAddress2"].ToString();
                            var Address2 = d.Tables[0].Rows[0]["FboAddress3"].ToString();
                            var Address3 = d.Tables[0].Rows[0]["FboAddress4"].ToString();
                            var SponsorAddress = d.Tables[0].Rows[0]["SponAddress"].ToString();
                            var SponsorFName = d.Tables[0].Rows[0]["SponFname"].ToString();
                            var FFname = d.Tables[0].Rows[0]["DistFname"].ToString();
                            var MailerMode = d.Tables[0].Rows[0]["MailerDispatch"].ToString();
                            var GetSalutationName = d.Tables[0].Rows[0]["FBOSalutation"].ToString();
                            var MothersMaidenName = d.Tables[0].Rows[0]["FBOMotherMaidenName"].ToString();
                            // The date of birth and the creation date are kept as text here and
                            // parsed further down with Convert.ToDateTime under the server's
                            // current culture, so text that does not match that culture throws and
                            // the request gets the 400.
                            var GetApplicantDOBY = d.Tables[0].Rows[0]["FBODateOfBirth"].ToString();
                            var GetApplicantAdhaar = d.Tables[0].Rows[0]["FBOAAdharCardNo"].ToString();
                            var FBOPANNo = d.Tables[0].Rows[0]["FBOPANNo"].ToString();
                            var FBOLatitude = d.Tables[0].Rows[0]["FBOLatitude"].ToString();
                            var FBOLongitude = d.Tables[0].Rows[0]["FBOLongitude"].ToString();
                            var FBOIpAddress = d.Tables[0].Rows[0]["FBOIpAddress"].ToString();
                            var FBoCreatedDate = d.Tables[0].Rows[0]["FBoCreatedDate"].ToString();
                            // The status column must hold integer text; an empty value or DBNull
                            // (which becomes "") makes Convert.ToInt32 throw, and the method then
                            // returns the 400.
                            var FBOMaritalStatus = Convert.ToInt32(d.Tables[0].Rows[0]["FBOMaritalStatus"].ToString());
                            // 1 maps to "Single" and 2 to "Married"; any other number, such as 0
                            // or 3, prints a single space so the form field is blank.
                            string Status = "";
                            if (FBOMaritalStatus == 1)
                            {
                                Status = "Single";
                            }
                            else if (FBOMaritalStatus == 2)
                            {
                                Status = "Married";
                            }
                            else
                            {
                                Status = " ";
                            }
                            byte[] bytes = new byte[0];

                            // The stamper writes the finished PDF into this in-memory stream, and
                            // the bytes are copied out only after the stamper is closed.
                            using (MemoryStream stream = new MemoryStream())
                            {
                                // The template must contain AcroForm fields with the exact names
                                // used below, spaces and spellings included ("Maritial Status",
                                // "SponserEmail"); if a name is absent SetField does not write any
                                // value for it, so that part of the form stays empty.
                                PdfReader reader = new PdfReader(pdfTemplate);
                                PdfStamper stamper = new PdfStamper(reader, stream);
                                AcroFields fields = stamper.AcroFields;

                                // Join date and birth date are split into day, month and year
                                // without zero padding; for example 05/03/2021 in a day-first
                                // culture gives "5", "3" and "2021" in the separate DD, MM and
                                // YYYY boxes.
                                DateTime Regdate = Convert.ToDateTime(FBoCreatedDate);
                                var CreatedDY = Regdate.Day.ToString();
                                var CreatedDM = Regdate.Month.ToString();
                                var CreatedDyear = Regdate.Year.ToString();

                                DateTime DOBDate = Convert.ToDateTime(GetApplicantDOBY);
                                var DOBdy = DOBDate.Day.ToString();
                                var DOBM = DOBDate.Month.ToString();
                                var DOBYr = DOBDate.Year.ToString();

                                // Each text field's font size is set before its value so the value
                                // is drawn at that size; most use 10, while the geo-location, IP
                                // and timestamp footers use 6.
                                stamper.AcroFields.SetFieldProperty("Applicant_Title", "textsize", 10f, null);

                                fields.SetField("Applicant_Title", GetSalutationName);

                                stamper.AcroFields.SetFieldProperty("Dt_Join_YYYY", "textsize", 10f, null);
                                fields.SetField("Dt_Join_YYYY", CreatedDyear);

                                stamper.AcroFields.SetFieldProperty("Dt_Join_DD", "textsize", 10f, null);
                                fields.SetField("Dt_Join_DD", CreatedDY);

                                stamper.AcroFields.SetFieldProperty("SponsorAddress", "textsize", 10f, null);
                                fields.SetField("SponsorAddress", SponsorAddress);

                                stamper.AcroFields.SetFieldProperty("AddressLN2", "textsize", 10f, null);
                                // The third and fourth address columns are joined with no
                                // separator, so any spacing between them must come from the stored
                                // values.
                                fields.SetField("AddressLN2", Address2 + Address3);

                                // The check-box-style fields are text fields drawn in the built-in
                                // ZapfDingbats font, not embedded, with "4" as their value; each
                                // field is regenerated after its font and size change so the new
                                // settings apply before the value is set.
                                var ZapfDingbats = BaseFont.CreateFont("ZapfDingbats", BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
                                fields.SetFieldProperty("chkEmail", "textsize", 7f, null);
                                fields.SetFieldProperty("chkEmail", "textfont", ZapfDingbats, null);
                                fields.RegenerateField("chkEmail");
                                fields.SetField("chkEmail", "4");

                                fields.SetFieldProperty("chkPAN", "textsize", 7f, null);
                                fields.SetFieldProperty("chkPAN", "textfont", ZapfDingbats, null);
                                fields.RegenerateField("chkPAN");
                                fields.SetField("chkPAN", "4");

                                // The alternate-contact mark is drawn only when a second mobile
                                // exists; a DBNull column turns into "" through ToString and takes
                                // the else branch.
                                if (Mobile2 != "")
                                {
                                    fields.SetFieldProperty("chkAltCnt", "textsize", 7f, null);
                                    fields.SetFieldProperty("chkAltCnt", "textfont", ZapfDingbats, null);
                                    fields.RegenerateField("chkAltCnt");
                                    fields.SetField("chkAltCnt", "4");
                                }
                                else
                                {
                                    // A single space clears any value the template may hold for
                                    // this field.
                                    fields.SetField("chkAltCnt", " ");
                                }
                                fields.SetFieldProperty("chkMobile", "textsize", 7f, null);
                                fields.SetFieldProperty("chkMobile", "textfont", ZapfDingbats, null);
                                fields.RegenerateField("chkMobile");
                                fields.SetField("chkMobile", "4");

                                fields.SetFieldProperty("chkConfirm", "textsize", 7f, null);
                                fields.SetFieldProperty("chkConfirm", "textfont", ZapfDingbats, null);
                                fields.RegenerateField("chkConfirm");
                                fields.SetField("chkConfirm", "4");

                                stamper.AcroFields.SetFieldProperty("SponsorFBOID", "textsize", 10f, null);
                                fields.SetField("SponsorFBOID", SponsorId);

                                stamper.AcroFields.SetFieldProperty("SponserEmail", "textsize", 10f, null);
                                fields.SetField("SponserEmail", SponsorEmail);

                                stamper.AcroFields.SetFieldProperty("Email", "textsize", 10f, null);
                                fields.SetField("Email", Email);

                                stamper.AcroFields.SetFieldProperty("Applicant_LastName", "textsize", 10f, null);
                                fields.SetField("Applicant_LastName", FranchiseeLname);

                                stamper.AcroFields.SetFieldProperty("SponsorMobile", "textsize", 10f, null);
                                fields.SetField("SponsorMobile", SponsorMobile);

                                // Latitude and longitude go in as stored text; for example 19.07
                                // and 72.87 print as "(Lat,Lag):(19.07,72.87)".
                                stamper.AcroFields.SetFieldProperty("GeoLocation", "textsize", 6f, null);
                                fields.SetField("GeoLocation", "(Lat,Lag):(" + FBOLatitude + "," + FBOLongitude + ")");

                                stamper.AcroFields.SetFieldProperty("PostalCode", "textsize", 10f, null);
                                fields.SetField("PostalCode", PostalCode);

                                stamper.AcroFields.SetFieldProperty("SponsorTitle", "textsize", 10f, null);
                                fields.SetField("SponsorTitle", Salutation);

                                stamper.AcroFields.SetFieldProperty("Dt_Join_MM", "textsize", 10f, null);
                                fields.SetField("Dt_Join_MM", CreatedDM);

                                stamper.AcroFields.SetFieldProperty("DOB_MM", "textsize", 10f, null);
                                fields.SetField("DOB_MM", DOBM);

                                stamper.AcroFields.SetFieldProperty("Maritial Status", "textsize", 10f, null);
                                fields.SetField("Maritial Status", Status);

                                stamper.AcroFields.SetFieldProperty("DOB_YYYY", "textsize", 10f, null);
                                fields.SetField("DOB_YYYY", DOBYr);

                                stamper.AcroFields.SetFieldProperty("IPAddress", "textsize", 6f, null);
                                fields.SetField("IPAddress", "IP:" + FBOIpAddress);

                                stamper.AcroFields.SetFieldProperty("State", "textsize", 10f, null);
                                fields.SetField("State", State);

                                stamper.AcroFields.SetFieldProperty("SponsorFirstName", "textsize", 10f, null);
                                fields.SetField("SponsorFirstName", SponsorFName);

                                stamper.AcroFields.SetFieldProperty("SponsorLastName", "textsize", 10f, null);
                                fields.SetField("SponsorLastName", SponsorLname);

                                stamper.AcroFields.SetFieldProperty("Nationality", "textsize", 10f, null);
                                fields.SetField("Nationality", Country);

                                stamper.AcroFields.SetFieldProperty("PostalOffice", "textsize", 10f, null);
                                fields.SetField("PostalOffice", PostalOffice);

                                // The full join timestamp is printed with DateTime.ToString, so
                                // its layout follows the server's current culture.
                                stamper.AcroFields.SetFieldProperty("Submission_DtTime", "textsize", 6f, null);
                                fields.SetField("Submission_DtTime", "DTS:" + Regdate.ToString());

                                stamper.AcroFields.SetFieldProperty("Mothers Maiden Name", "textsize", 10f, null);
                                fields.SetField("Mothers Maiden Name", MothersMaidenName);

                                stamper.AcroFields.SetFieldProperty("Mailer Dispatch Mode", "textsize", 10f, null);
                                fields.SetField("Mailer Dispatch Mode", MailerMode);

                                stamper.AcroFields.SetFieldProperty("AddressLN1", "textsize", 10f, null);
                                fields.SetField("AddressLN1", Address1);

                                stamper.AcroFields.SetFieldProperty("Address", "textsize", 10f, null);
                                fields.SetField("Address", Address);

                                stamper.AcroFields.SetFieldProperty("PAN", "textsize", 10f, null);
                                fields.SetField("PAN", FBOPANNo);

                                stamper.AcroFields.SetFieldProperty("Applicant_F_M_Name", "textsize", 10f, null);
                                fields.SetField("Applicant_F_M_Name", FFname);

                                stamper.AcroFields.SetFieldProperty("Mobile", "textsize", 10f, null);
                                fields.SetField("Mobile", Mobile1);

                                stamper.AcroFields.SetFieldProperty("FBOID", "textsize", 10f, null);
                                fields.SetField("FBOID", FBONo);

                                stamper.AcroFields.SetFieldProperty("Alt Contact", "textsize", 10f, null);
                                fields.SetField("Alt Contact", Mobile2);

                                stamper.AcroFields.SetFieldProperty("City", "textsize", 10f, null);
                                fields.SetField("City", City);
                                stamper.AcroFields.SetFieldProperty("DOB_DD", "textsize", 10f, null);
                                fields.SetField("DOB_DD", DOBdy);

                                // Flattening turns every field into fixed page content, so the
                                // returned PDF cannot be edited as a form.
                                stamper.FormFlattening = true;
                                stamper.AcroFields.GenerateAppearances = true;
                                // Close writes the completed document into the memory stream;
                                // reading the bytes before this point would give an incomplete
                                // file.
                                stamper.Close();

                                //Convert PDF to Byte[]
                                bytes = stream.ToArray();
                                var length = bytes.Length;

                                // The response body is a fresh stream over the copied bytes, so it
                                // does not depend on the using-block stream, which is disposed
                                // when the block ends.
                                result = Request.CreateResponse(HttpStatusCode.OK);
                                result.Content = new StreamContent(new MemoryStream(bytes));
                                result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/pdf");
                                result.Content.Headers.ContentLength = length;
                                ContentDispositionHeaderValue contentDisposition = null;
                                result.Content.Headers.ContentDisposition = contentDisposition;

                                // If the FBONo text cannot be parsed as a header value (for
                                // example because it contains spaces), TryParse fails and the
                                // response goes out with no Content-Disposition header at all.
                                if (ContentDispositionHeaderValue.TryParse("inline; filename=" + FBONo + ".pdf", out contentDisposition))
                                {
                                    result.Content.Headers.ContentDisposition = contentDisposition;
                                }
                            }
                    }
                }

            }
            catch (Exception Ex)
            {

            }
            // Reached on success and on every failure path alike; the empty catch above means only
            // the status code tells the caller which one happened.
            return result;
        }

        /// <summary>
        /// Saves a Base64 address-proof image under a new random name and reports the outcome in
        /// result, with the stored name in AddressProofName when saving worked.
        /// </summary>
        [HttpPost]
        [Route("MobInsUpdFBOAddressProof")]
        [AccessTokenAuthorization(true)]
        public MobInsUpdFBOInAddressProofName MobInsUpdFBOAddressProof(MobInsUpdFBOInAddressProof obj) 
        {
             
            MobInsUpdFBOInAddressProofName result = new MobInsUpdFBOInAddressProofName();
            try
            {

                // When no image is sent, the request object is cleared and the method returns a
                // result whose fields were never set.
                if (!string.IsNullOrEmpty(obj.AddressProof))
                {
                    // A fresh GUID gives each upload its own name, so two uploads in a row do not
                    // overwrite each other.
                    var guidres = Guid.NewGuid().ToString();
                    // Text that is not valid Base64 throws FormatException here, which the catch
                    // turns into an error message in result.result.
                    byte[] bytes = Convert.FromBase64String(obj.AddressProof);
                    var fileName = "aadpr_" + guidres;
                    // The name is cut to 18 characters: the 6-character "aadpr_" prefix plus the
                    // first 12 characters of the GUID, including its first hyphen; for example
                    // "aadpr_1a2b3c4d-5e6f-..." becomes "aadpr_1a2b3c4d-5e6.jpg". The extension is
                    // always .jpg, whatever the decoded bytes hold.
                    obj.AddressProof = fileName.Substring(0,18) + ".jpg";
                     
                    // The helper returns the literal "OK" on success and the exception message
                    // otherwise, which is why the next check compares against that exact text.
                    string saveResult = SaveToRegDocs(bytes, obj.AddressProof);

                    // In both branches the helper's string is passed back as result.result; only
                    // on success does the caller also get the stored file name.
                    if (saveResult != "OK")
                    {
                        result.result = saveResult;
                        result.AddressProofName = "";
                        return result;
                    }
                    else {
                        result.result = saveResult;
                        result.AddressProofName = obj.AddressProof;
                        return result;
                    }
                   
                }
                else
                {
                    obj.AddressProof = "";
                }  
            }
            catch (Exception ex)
            {
                // Any exception, such as invalid Base64, ends up here with its message added right
                // after the fixed prefix; AddressProofName stays unset.
                result.result = "Error occured" + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Writes the bytes to the application's /RegDocs folder under the given name and returns
        /// "OK", or the exception message if any step fails, such as a missing folder or denied
        /// access.
        /// </summary>
        public static string SaveToRegDocs(byte[] f, string filename)
        {
            try
            {
                MemoryStream ms = new MemoryStream(f);
                // FileMode.Create replaces any file that already has the same name, so this helper
                // never fails just because the file exists.
                FileStream fs = new FileStream(HostingEnvironment.MapPath("/RegDocs/") + filename, FileMode.Create);
                // WriteTo copies the whole memory buffer into the file in one call; the streams
                // are closed after it, and only on this success path.
                ms.WriteTo(fs); ms.Close(); fs.Close();
                fs.Dispose();
                return "OK";
            }
            catch (Exception ex)
            {
                // Errors are returned as text rather than thrown, so callers must check the
                // returned string against "OK".
                return ex.Message;
            }
        }
         
        /// <summary>
        /// Returns the data layer's table for the encrypted request in Info; Info is not read here,
        /// only checked for being empty.
        /// </summary>
        [HttpPost]
        [Route("GetNCPInvCC")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetNCPInvCC(EncParam encInfo)
        {
            try
            {
                // A null or empty Info gives 404 before the data layer is called; a null encInfo
                // itself throws and lands in the catch as a 500.
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    // The DataTable goes into the 200 response as is, so its column names become
                    // the field names the client sees.
                    DataTable d = SSDal.SSDal.Instance.CommonService.GetNCPInvCC(GetEnvironment, encInfo);
                    return Ok(d);
                }
                else
                {
                    return NotFound();
                }

            }
            catch (Exception e)
            {
                // The exception message is sent back as the HTTP reason phrase of the 500, not as
                // a response body.
                HttpResponseMessage statusCode = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = e.Message
                };
                return ResponseMessage(statusCode);
            }
        }

        /// <summary>
        /// Same pattern as GetNCPInvCC: empty Info gives 404, a data-layer exception gives 500, and
        /// otherwise the invoice table from InvoicePrintOrder goes back with 200.
        /// </summary>
        [HttpPost]
        [Route("InvoicePrintOrder")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult InvoicePrintOrder(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataTable d = SSDal.SSDal.Instance.CommonService.InvoicePrintOrder(GetEnvironment, encInfo);
                    return Ok(d);
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception e)
            {
                HttpResponseMessage statusCode = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = e.Message
                };
                return ResponseMessage(statusCode);
            }
        }

        /// <summary>
        /// Same empty-check and error mapping as the other EncParam endpoints, returning the table
        /// from GetPincodes.
        /// </summary>
        [HttpPost]
        [Route("GetPincodes")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetPincodes(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataTable d = SSDal.SSDal.Instance.CommonService.GetPincodes(GetEnvironment, encInfo);
                    return Ok(d);
                }
                else
                {
                    return NotFound();
                }

            }
            catch (Exception e)
            {
                HttpResponseMessage statusCode = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = e.Message
                };
                return ResponseMessage(statusCode);
            }
        }

        /// <summary>
        /// Same empty-check and error mapping as the other EncParam endpoints, returning the table
        /// from GetPostalCodes.
        /// </summary>
        [HttpPost]
        [Route("GetPostalCodes")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetPostalCodes(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataTable d = SSDal.SSDal.Instance.CommonService.GetPostalCodes(GetEnvironment, encInfo);
                    return Ok(d);
                }
                else
                {
                    return NotFound();
                }

            }
            catch (Exception e)
            {
                HttpResponseMessage statusCode = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = e.Message
                };
                return ResponseMessage(statusCode);
            }
        }

        /// <summary>
        /// Same empty-check and error mapping as the other EncParam endpoints, returning the table
        /// from ShippingAddress.
        /// </summary>
        [HttpPost]
        [Route("ShippingAddress")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult ShippingAddress(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataTable d = SSDal.SSDal.Instance.CommonService.ShippingAddress(GetEnvironment, encInfo);
                    return Ok(d);
                }
                else
                {
                    return NotFound();
                }

            }
            catch (Exception e)
            {
                HttpResponseMessage statusCode = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = e.Message
                };
                return ResponseMessage(statusCode);
            }
        }

        /// <summary>
        /// Unlike the table endpoints, this one returns the data layer's Result_Output object, so
        /// the outcome is carried in that object's fields.
        /// </summary>
        [HttpPost]
        [Route("EmailSubscription")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult EmailSubscription(EncParam encInfo)
        {
            try
            {
                // The empty instance is replaced by the data-layer result before it is returned,
                // so this starting value never reaches the client.
                Result_Output res = new Result_Output();
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    res = SSDal.SSDal.Instance.CommonService.EmailSubscription(GetEnvironment, encInfo);
                    return Ok(res);
                }
                else
                {
                    return NotFound();
                }

            }
            catch (Exception e)
            {
                HttpResponseMessage statusCode = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = e.Message
                };
                return ResponseMessage(statusCode);
            }
        }

        /// <summary>
        /// Maps every row of the first table to an output object with all values as strings and
        /// returns an empty list when no table or row comes back.
        /// </summary>
        [HttpPost]
        [Route("MobGetShippingDetails")]
        [AccessTokenAuthorization(true)]
        public List<MobGetShippingDetailsOutput> MobGetShippingDetails(MobGetShippingDetailsIn obj)
        {
            List<MobGetShippingDetailsOutput> lst = new List<MobGetShippingDetailsOutput>();
            // There is no try block here, so a data-layer exception or a missing column passes
            // straight to Web API's own error handling.
            DataSet d = SSDal.SSDal.Instance.CommonService.MobGetShippingDetails(GetEnvironment, obj);
            // Both checks guard the Tables[0] and Rows lookups, so an empty DataSet or an empty
            // table returns an empty list rather than throwing.
            if (d.Tables.Count > 0)
            {
                if (d.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow r in d.Tables[0].Rows)
                    {
                        // Every column is read by name and turned into text with ToString, so
                        // DBNull values become "" and flag columns such as Checked, IsDefault and
                        // IsActive arrive as their text form (for example "True" or "1"); a column
                        // that is not in the table throws ArgumentException.
                        lst.Add(new MobGetShippingDetailsOutput()
                        {
                            ShipID = r["ShipID"].ToString(),
                            Name = r["Name"].ToString(),
                            Residence = r["Residence"].ToString(),
                            MobileNo = r["MobileNo"].ToString(),
                            StateId = r["StateId"].ToString(),
                            StateName = r["StateName"].ToString(),
                            CityId = r["CityId"].ToString(),
                            CityName = r["CityName"].ToString(),
                            PINID = r["PINID"].ToString(),
                            Pincode = r["Pincode"].ToString(),
                            Checked = r["Checked"].ToString(),
                            GSTIN = r["GSTIN"].ToString(),
                            Mobile2 = r["Mobile2"].ToString(),
                            Email = r["Email"].ToString(),
                            PostOfficeId = r["PostOfficeId"].ToString(),
                            PostOffice = r["PostOffice"].ToString(),
                            IsDefault = r["IsDefault"].ToString(),
                            Status = r["Status"].ToString(),
                            IsActive = r["IsActive"].ToString()
                        });
                    }
                }
            }
            // The list keeps the row order returned by the data layer; no sorting or
            // de-duplication is done here.
            return lst;
        }
    }
}
