/*
 * Serves mobile-app requests for KYC documents, profile pictures, lookup lists, account emails and
 * payment initiation. Upload actions decode base64 input and either hand it to UploadKYCFiles or
 * write it to disk under a short generated name; that name replaces the image data on the request
 * object passed to the data layer. Lookup actions map DataTable or DataSet rows from the SSDal
 * singleton onto output models. The email actions fill XML templates by rewriting CDATA
 * placeholders, and one renders the result to a PDF attachment. Two actions post a signed JSON
 * payment request to a base URL read from app settings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Paytm;
using SSDal;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Xml.Linq;
using System.Web.Hosting;
using SyneLin.Models;
using System.Net.Mail;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.html.simpleparser;

namespace SyneLin.Controllers
{
    public partial class CommonController : ApiController
    {
        /// <summary>
        /// Processes up to five optional base64 documents: address front and back, age front and
        /// back, and a scan copy. Each one is uploaded and its field is replaced by the generated
        /// file name before the whole object goes to GetMobFBOKYC, so the data layer receives
        /// names, not image bytes. The first upload whose result is not "OK" returns at once with
        /// that text in result, and the data layer is not called.
        /// </summary>
        [HttpPost]
        [Route("GetMobFBOKYCNew")]
        [Filters.AccessTokenAuthorization(true)]
        public GetMobFBOKYCOP GetMobFBOKYCNew(GetMobFBOKYCIN obj)
        {
            GetMobFBOKYCOP kycResult = new GetMobFBOKYCOP();
            try
            {
                // Each upload result is read only inside its own block, to decide whether to stop
                // early.
                string uploadResult = null, uploadResult1 = null, uploadResult2 = null, uploadResult3 = null, uploadResult4 = null;

                // A null obj fails on the else branch's assignment, lands in the catch block, and
                // returns only the generic Msg.
                if (obj != null && !string.IsNullOrEmpty(obj.ImageAddressAliasName))
                {
                    string guid = Guid.NewGuid().ToString();
                    // Invalid base64 throws FormatException here, which also ends in the catch
                    // block with the generic message.
                    byte[] imageBytes = Convert.FromBase64String(obj.ImageAddressAliasName);
                    string astring = "Addrprf" + guid;
                    // Prefix plus guid is cut to 18 characters, so the seven-character prefix
                    // keeps eleven guid characters, e.g. "Addrprf" + "3f2a9c1e-7b4d-…" gives
                    // "Addrprf3f2a9c1e-7b.jpg".
                    obj.ImageAddressAliasName = astring.Substring(0, 18) + ".jpg";
                    uploadResult = UploadKYCFiles(imageBytes, obj.ImageAddressAliasName);
                    if (uploadResult != "OK")
                    {
                        kycResult.result = uploadResult;
                        return kycResult;
                    }
                }
                else
                {
                    // A missing image becomes an empty string rather than null, so the data layer
                    // always gets a string for this field.
                    obj.ImageAddressAliasName = "";
                    uploadResult = null;
                }
                if ((obj != null) && !string.IsNullOrEmpty(obj.ImageAddressAliasNameback))
                {
                    string guid1 = Guid.NewGuid().ToString();
                    byte[] imageBytesback = Convert.FromBase64String(obj.ImageAddressAliasNameback);

                    // "AddrprfBack" is eleven characters, so only the first seven guid characters
                    // survive the 18-character cut.
                    string astring = "AddrprfBack" + guid1;
                    obj.ImageAddressAliasNameback = astring.Substring(0, 18) + ".jpg";
                    uploadResult1 = UploadKYCFiles(imageBytesback, obj.ImageAddressAliasNameback);
                    if (uploadResult1 != "OK")
                    {
                        kycResult.result = uploadResult1;
                        return kycResult;
                    }
                }
                else
                {
                    obj.ImageAddressAliasNameback = "";
                    uploadResult1 = null;
                }
                if (obj != null && !string.IsNullOrEmpty(obj.ImageAgeAliasName))
                {
                    string guid2 = Guid.NewGuid().ToString();
                    byte[] imageBytes2 = Convert.FromBase64String(obj.ImageAgeAliasName);
                    // "Ageprf_" is seven characters, leaving eleven guid characters in the name.
                    string astring = "Ageprf_" + guid2;
                    obj.ImageAgeAliasName = astring.Substring(0, 18) + ".jpg";
                    uploadResult2 = UploadKYCFiles(imageBytes2, obj.ImageAgeAliasName);
                    if (uploadResult2 != "OK")
                    {
                        kycResult.result = uploadResult2;
                        return kycResult;
                    }
                }
                else
                {
                    obj.ImageAgeAliasName = "";
                    uploadResult2 = null;
                }
                if (obj != null && !string.IsNullOrEmpty(obj.ImageAgeAliasNameback))
                {
                    string guid3 = Guid.NewGuid().ToString();
                    byte[] imageBytesage = Convert.FromBase64String(obj.ImageAgeAliasNameback);
                    // "AgeprfBack_" is eleven characters, leaving seven guid characters in the
                    // name.
                    string astring = "AgeprfBack_" + guid3;
                    obj.ImageAgeAliasNameback = astring.Substring(0, 18) + ".jpg";
                    uploadResult3 = UploadKYCFiles(imageBytesage, obj.ImageAgeAliasNameback);
                    if (uploadResult3 != "OK")
                    {
                        kycResult.result = uploadResult3;
                        return kycResult;
                    }
                }
                else
                {
                    obj.ImageAgeAliasNameback = "";
                    uploadResult3 = null;
                }
                if ((obj != null) && !string.IsNullOrEmpty(obj.Imagescancopy))
                {
                    string guid4 = Guid.NewGuid().ToString();
                    byte[] imageBytesscan = Convert.FromBase64String(obj.Imagescancopy);
                    // "Scancopy_" is nine characters, leaving nine guid characters; the extension
                    // is always .pdf whatever the decoded content is.
                    string astring = "Scancopy_" + guid4;
                    obj.Imagescancopy = astring.Substring(0, 18) + ".pdf";
                    uploadResult4 = UploadKYCFiles(imageBytesscan, obj.Imagescancopy);
                    if (uploadResult4 != "OK")
                    {
                        kycResult.result = uploadResult4;
                        return kycResult;
                    }
                }
                else
                {
                    obj.Imagescancopy = "";
                    uploadResult4 = null;
                }

                // The id is captured so it can be echoed back only on success.
                string FBOId = obj.FBOID;

                // Only the first row's result and Msg are read. An empty table leaves kycResult
                // with no Msg or result set.
                System.Data.DataTable GetMobFBOKYC = SSDal.SSDal.Instance.CommonService.GetMobFBOKYC(GetEnvironment, obj);
                if (GetMobFBOKYC.Rows.Count > 0)
                {
                    string result = GetMobFBOKYC.Rows[0]["result"].ToString();
                    // Only the exact string "SUCCESS" counts as success; any other value is still
                    // copied through, but with a blank FBOId.
                    if (result == "SUCCESS")
                    {
                        kycResult.Msg = GetMobFBOKYC.Rows[0]["Msg"].ToString();
                        kycResult.result = GetMobFBOKYC.Rows[0]["result"].ToString();
                        kycResult.FBOId = FBOId;

                    }
                    else
                    {
                        kycResult.Msg = GetMobFBOKYC.Rows[0]["Msg"].ToString();
                        kycResult.result = GetMobFBOKYC.Rows[0]["result"].ToString();
                        kycResult.FBOId = "";
                    }

                }
            }
            catch (Exception)
            {
                // Only Msg is set here, so result keeps whatever an earlier step assigned, which
                // is normally nothing.
                kycResult.Msg = "Something Went Wrong Please Try Again";
            }

            return kycResult;

        }
        /// <summary>
        /// Loads the template file and rewrites CDATA placeholders across the whole document. It
        /// takes the description of the matching template, renders it to an A4 PDF, and mails the
        /// HTML body with the PDF to Email. The HTML body is returned as the 200 response.
        /// </summary>
        [Filters.AccessTokenAuthorization(true)]

        public IHttpActionResult EmailverificationMailThroughApptest(String SponFname, String EOTP, String Email)
        {
            string Email_Body = "";
            // Set the path to the Built-In Package File called PelleNixEmailTemplates.config
            XDocument xDoc = XDocument.Load(System.Web.Hosting.HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));

            // Select the elements named "EmailverificationMailThroughApptest"
            var templates = from template in xDoc.Descendants("EmailTemplates").Descendants("EmailverificationMailThroughApptest") select template;

            // Get all the CDATA nodes
            var cData = xDoc.DescendantNodes().OfType<XCData>();

            // Iterate through each CDATA file and replace key words with actual values.
            foreach (XCData xData in cData)
            {
                // Comparing the serialized node means only a CDATA section holding exactly the
                // placeholder matches; a placeholder inside longer CDATA text is left alone.
                // XText.Value rejects null, so a null SponFname, EOTP or Email throws here.
                if (xData.ToString() == "<![CDATA[@SponFname]]>")
                {
                    xData.Value = SponFname;
                }
                if (xData.ToString() == "<![CDATA[@EOTP]]>")
                {
                    xData.Value = EOTP;
                }
                if (xData.ToString() == "<![CDATA[@Email]]>")
                {
                    xData.Value = Email;
                }
                // Placeholders without a matching parameter receive their own name as literal
                // text, e.g. @Cityname becomes "Cityname".
                if (xData.ToString() == "<![CDATA[@FBOSpouseId]]>")
                {
                    xData.Value = "FBOSpouseId";
                }
                // After the earlier assignment, the node no longer reads "@SponFname" unless the
                // value itself was that text, so this check normally finds nothing and the real
                // name stays. The same holds for the second @Email check.
                if (xData.ToString() == "<![CDATA[@SponFname]]>")
                {
                    xData.Value = "SponFname";
                }
                if (xData.ToString() == "<![CDATA[@DistFname]]>")
                {
                    xData.Value = "DistFname";
                }
                if (xData.ToString() == "<![CDATA[@Address1]]>")
                {
                    xData.Value = "Address1";
                }
                if (xData.ToString() == "<![CDATA[@Statename]]>")
                {
                    xData.Value = "Statename";
                }
                if (xData.ToString() == "<![CDATA[@Cityname]]>")
                {
                    xData.Value = "Cityname";
                }
                if (xData.ToString() == "<![CDATA[@CountryName]]>")
                {
                    xData.Value = "CountryName";
                }
                if (xData.ToString() == "<![CDATA[@Mobile1]]>")
                {
                    xData.Value = "Mobile1";
                }
                if (xData.ToString() == "<![CDATA[@Mobile2]]>")
                {
                    xData.Value = "Mobile2";
                }
                if (xData.ToString() == "<![CDATA[@PinCode]]>")
                {
                    xData.Value = "PinCode";
                }
                if (xData.ToString() == "<![CDATA[@Email]]>")
                {
                    xData.Value = "Email";
                }
                if (xData.ToString() == "<![CDATA[@SponEmail]]>")
                {
                    xData.Value = "SponEmail";
                }
                if (xData.ToString() == "<![CDATA[@SponMobile]]>")
                {
                    xData.Value = "SponMobile";
                }

            }

            // Loop through the resulting Interm dataset and build the email
            foreach (var item in templates)
            {

                // Casting an XElement to string joins all its descendant text, including the CDATA
                // nodes rewritten above, so the replacement loop must run first. When several
                // templates match, the last one wins; when none matches, the body stays empty.
                Email_Body = (string)item.Element("description"); //the value of the description element
            }
            StringReader sr = new StringReader(Email_Body.ToString());


            // Create document.
            Document pdfDoc = new Document(PageSize.A4, 10f, 10f, 10f, 0.0f);
            HTMLWorker htmlparser = new HTMLWorker(pdfDoc);
            byte[] bytes;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The writer must be bound to the document before Open. Close writes the end of
                // the PDF into the stream, so the bytes are taken only after it.
                PdfWriter writer = PdfWriter.GetInstance(pdfDoc, memoryStream);
                pdfDoc.Open();
                htmlparser.Parse(sr);
                pdfDoc.Close();
                // ToArray still returns the buffer even if the PDF writer has already closed the
                // MemoryStream.
                bytes = memoryStream.ToArray();
                memoryStream.Close();
            }

            // CC and BCC stay unset, so the sender skips those branches.
            EmailData data = new EmailData();
            data.To = Email;
            data.Subject = "EMAIL VERIFICATION – APP (ONLINE JOINING)";
            data.MailBody = Email_Body;



            SMTPSettings objEmailSettings = SetSMTPAloeSettings();
            SendMail_SOLSANIXAppRegi(objEmailSettings, data, bytes);

            return Ok(Email_Body);


        }

        /// <summary>
        /// Appends one empty cell spanning ten columns; added at the start of a row, it fills one
        /// whole row of a ten-column table.
        /// </summary>
        private void BlankLine10(ref Table tblMain)        //Overload for blank line with column span of 10
        {
            // Content.
            Cell cellLine = new Cell(new Chunk(""));
            cellLine.Colspan = 10;
            tblMain.AddCell(cellLine);
        }

        /// <summary>
        /// Same as BlankLine10 but spans 25 columns, one full row of a 25-column table.
        /// </summary>
        private void BlankLine(ref Table tblMain)      //Function to add blank line with column span of 25 for each table.
        {
            // Content.
            Cell cellLine = new Cell(new Chunk(""));
            cellLine.Colspan = 25;
            tblMain.AddCell(cellLine);

        }
        /// <summary>
        /// Builds an HTML mail with one fixed-name PDF attachment and sends it over SMTP using the
        /// given settings. To, CC and BCC may each hold several addresses separated by semicolons.
        /// </summary>
        public static void SendMail_SOLSANIXAppRegi(SMTPSettings objEmailSettings, EmailData ObjEmailData, byte[] bytes)
        {
            MailMessage mailObj = new MailMessage();
            // MailAddress rejects an empty or malformed FromEmailAddress here, before anything is
            // sent.
            mailObj.From = new MailAddress(objEmailSettings.FromEmailAddress);
            if (!string.IsNullOrEmpty(ObjEmailData.To))
            {
                if (ObjEmailData.To.Contains(";"))
                {
                    string[] to = ObjEmailData.To.Split(';');
                    foreach (string strTo in to)
                    {

                        mailObj.To.Add(strTo);
                    }
                }
                else
                {
                    mailObj.To.Add(ObjEmailData.To);
                }
            }

            if (!string.IsNullOrEmpty(ObjEmailData.CC))
            {
                if (ObjEmailData.CC.Contains(";"))
                {
                    string[] CC = ObjEmailData.CC.Split(';');
                    foreach (string strCC in CC)
                    {

                        mailObj.CC.Add(strCC);
                    }
                }
                else
                {
                    mailObj.CC.Add(ObjEmailData.CC);
                }
            }
            if (!string.IsNullOrEmpty(ObjEmailData.BCC))
            {
                if (ObjEmailData.BCC.Contains(";"))
                {
                    string[] BCC = ObjEmailData.BCC.Split(';');
                    foreach (string strBCC in BCC)
                    {

                        mailObj.Bcc.Add(strBCC);
                    }
                }
                else
                {
                    mailObj.Bcc.Add(ObjEmailData.BCC);
                }
            }
            // Replies go to the configured ReplyTo address, with "reply-to" as its display name.
            mailObj.ReplyToList.Add(new MailAddress(objEmailSettings.ReplyTo, "reply-to"));

            mailObj.Subject = ObjEmailData.Subject;
            mailObj.IsBodyHtml = true;
            mailObj.Body = ObjEmailData.MailBody;
            // The attachment stream wraps the PDF bytes produced by the caller.
            mailObj.Attachments.Add(new Attachment(new MemoryStream(bytes), "SOLSANIX_Registration.pdf"));

            // This setting is static and applies to every later connection in the app domain, not
            // just this mail.
            ServicePointManager.SecurityProtocol =
                SecurityProtocolType.Tls |
                SecurityProtocolType.Tls11 |
                SecurityProtocolType.Tls12;

            SmtpClient smtpClient = new SmtpClient();
            smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
            smtpClient.EnableSsl = objEmailSettings.EnableSSL;
            smtpClient.Host = objEmailSettings.SMTPServer;
            smtpClient.Port = Convert.ToInt32(objEmailSettings.Port);


            // Username and password are used when FromEmailAddress is set. The 600000 ms timeout
            // is applied only on this path; the default-credential path keeps SmtpClient's default
            // timeout.
            if (!string.IsNullOrEmpty(objEmailSettings.FromEmailAddress))
            {
                smtpClient.UseDefaultCredentials = false;
                NetworkCredential loginInfo = new NetworkCredential(objEmailSettings.Username, objEmailSettings.password);
                smtpClient.Credentials = loginInfo;
                smtpClient.Timeout = 600000; // 10 minutes
            }
            else //Use Service Account Credentials
            {
                smtpClient.UseDefaultCredentials = true;
            }
            try
            {
                // Send failures are swallowed, so the caller cannot tell whether the mail went
                // out.
                smtpClient.Send(mailObj);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills the welcome template from the fourteen parameters and mails the HTML body to
        /// Email, with no attachment, through SendMail_SOLSANIX. The same body is returned as the
        /// 200 response.
        /// </summary>
        [Filters.AccessTokenAuthorization(true)]
        public IHttpActionResult NewFBOWelcomeEmailJoiningThroughApp(String FBOSpouseId, String SponFname, String DistFname, String DistLname, String Address1, String Statename, String Cityname, String CountryName,
        String Mobile1, String Mobile2, String PinCode, String Email, String SponEmail, String SponMobile)
        {
            #region HTML Code for New FBO Welcome Email
            string Email_Body = "";
            // Set the path to the Built-In Package File called PelleNixEmailTemplates.config
            XDocument xDoc = XDocument.Load(System.Web.Hosting.HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));

            // Select the elements named "NewFBOWelcomeEmailJoiningThroughApp"
            var templates = from template in xDoc.Descendants("EmailTemplates").Descendants("NewFBOWelcomeEmailJoiningThroughApp") select template;

            // Get all the CDATA nodes
            var cData = xDoc.DescendantNodes().OfType<XCData>();

            // Iterate through each CDATA file and replace key words with actual values.
            foreach (XCData xData in cData)
            {
                // The ?? "" keeps XText.Value from receiving null. An absent value therefore
                // becomes blank text instead of an exception.
                if (xData.ToString() == "<![CDATA[@FBOSpouseId]]>")
                {
                    xData.Value = FBOSpouseId ?? "";
                }
                if (xData.ToString() == "<![CDATA[@SponFname]]>")
                {
                    xData.Value = SponFname ?? "";
                }
                if (xData.ToString() == "<![CDATA[@DistFname]]>")
                {
                    xData.Value = DistFname ?? "";
                }
                if (xData.ToString() == "<![CDATA[@Address1]]>")
                {
                    xData.Value = Address1 ?? "";
                }
                if (xData.ToString() == "<![CDATA[@Statename]]>")
                {
                    xData.Value = Statename ?? "";
                }
                if (xData.ToString() == "<![CDATA[@Cityname]]>")
                {
                    xData.Value = Cityname ?? "";
                }
                if (xData.ToString() == "<![CDATA[@CountryName]]>")
                {
                    xData.Value = CountryName ?? "";
                }
                if (xData.ToString() == "<![CDATA[@Mobile1]]>")
                {
                    xData.Value = Mobile1 ?? "";
                }
                if (xData.ToString() == "<![CDATA[@Mobile2]]>")
                {
                    xData.Value = Mobile2 ?? "";
                }
                if (xData.ToString() == "<![CDATA[@PinCode]]>")
                {
                    xData.Value = PinCode ?? "";
                }
                if (xData.ToString() == "<![CDATA[@Email]]>")
                {
                    xData.Value = Email ?? "";
                }
                if (xData.ToString() == "<![CDATA[@SponEmail]]>")
                {
                    xData.Value = SponEmail ?? "";
                }
                if (xData.ToString() == "<![CDATA[@SponMobile]]>")
                {
                    xData.Value = SponMobile ?? "";
                }

            }

            // Loop through the resulting Interm dataset and build the email
            foreach (var item in templates)
            {
                // Read after the replacement loop so the description holds the filled values; the
                // last matching template wins.
                Email_Body = (string)item.Element("description"); //the value of the description element
            }
            #endregion

            #region SendFBOWelcomeEmail

            EmailData data = new EmailData();
            data.To = Email;
            data.Subject = "NEW FBO WELCOME EMAIL - JOINING THROUGH APP";
            data.MailBody = Email_Body;
            SMTPSettings objEmailSettings = SetSMTPAloeSettings();
            // The result of SendMail_SOLSANIX is not checked before returning Ok.
            SendMail_SOLSANIX(objEmailSettings, data);


            #endregion

            return Ok(Email_Body);
        }

     
        /// <summary>
        /// Maps every returned row to one entry of state, city and postal names, in the data
        /// layer's row order.
        /// </summary>
        [HttpPost]
        [Route("Getstatecitypostal")]
        [Filters.AccessTokenAuthorization(true)]
        public Getstatecitypostal Getstatecitypostal(GetstatecitypostalIn obj)
        {
            Getstatecitypostal output = new Getstatecitypostal();

            DataTable dt = SSDal.SSDal.Instance.CommonService.Getstatecitypostal(GetEnvironment, obj);
            // No rows leaves the list as the output constructor created it.
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    GetstatecitypostalOp item = new GetstatecitypostalOp();
                    item.StateName = dr["StateName"].ToString();
                    
                    item.CityName = dr["CityName"].ToString();

                    item.PostalName = dr["PostalName"].ToString();

                    output.GetstatecitypostalOp.Add(item);
                }
            }


            return output;
        }

        /// <summary>
        /// Expects a DataSet of three tables in fixed order: address proofs, age proofs, then KYC
        /// item status. The Count check guards only against no tables at all; tables 1 and 2 are
        /// indexed directly.
        /// </summary>
        [HttpPost]
        [Route("MOBGetAddressAgeProof")]
        [Filters.AccessTokenAuthorization(true)]
        public MOBGetAddressAgeProofop MOBGetAddressAgeProof(MOBGetAddressAgeProof obj)
        {
            MOBGetAddressAgeProofop output = new MOBGetAddressAgeProofop();
            MOBGetAddressProofop addr;
            MOBGetAgeProofop age;
            KYCItemsStatus KYCItemsStatus_Info;

            DataSet ds = SSDal.SSDal.Instance.CommonService.MOBGetAddressAgeProof(GetEnvironment, obj);

            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        addr = new MOBGetAddressProofop();
                        // A DBNull id becomes an empty string, which makes Convert.ToInt32 throw.
                        // Nothing in this action catches that.
                        addr.AddressProofId = Convert.ToInt32(dr["AddressProofId"].ToString());
                        addr.Name = dr["Name"].ToString();

                        addr.Type = dr["Type"].ToString();

                        output.MOBGetAddressProofop.Add(addr);
                    }
                }
                if (ds.Tables[1].Rows.Count > 0)
                {
                    foreach (DataRow drr in ds.Tables[1].Rows)
                    {
                        age = new MOBGetAgeProofop();
                        // The age proof id is read from the column named AddressProofId in the
                        // second table.
                        age.AgeProofId = Convert.ToInt32(drr["AddressProofId"].ToString());
                        age.Name = drr["Name"].ToString();

                        age.Type = drr["Type"].ToString();

                        output.MOBGetAgeProofop.Add(age);
                    }
                }

                // Each status row carries its type, item status id and remarks, so the client can
                // show per-document review results.
                if (ds.Tables[2].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[2].Rows)
                    {
                        KYCItemsStatus_Info = new KYCItemsStatus();
                        KYCItemsStatus_Info.Result = dr["Result"].ToString();
                        KYCItemsStatus_Info.Msg = dr["Msg"].ToString();
                        KYCItemsStatus_Info.TypeId = Convert.ToInt32(dr["TypeId"].ToString());
                        KYCItemsStatus_Info.KYCItemStatus = dr["KYCItemStatus"].ToString();
                        KYCItemsStatus_Info.KYCItemStatusId = Convert.ToInt32(dr["KYCItemStatusId"].ToString());
                        KYCItemsStatus_Info.KYCStatus = dr["KYCStatus"].ToString();
                        KYCItemsStatus_Info.Remarks = dr["Remarks"].ToString();
                        KYCItemsStatus_Info.TypeName = dr["TypeName"].ToString();
                        output.KYCItemsStatusop.Add(KYCItemsStatus_Info);
                    }
                }
            }
            return output;
        }


        /// <summary>
        /// Initiates a payment transaction for the caller's OrderID with a fixed amount of 1.00 INR
        /// and a fixed customer id. The request is a body dictionary plus a head carrying a
        /// signature over that body's JSON. The gateway's JSON reply is returned unchanged.
        /// </summary>
        [AcceptVerbs("POST")]
        [ActionName("PaytmtokenTesting")]
        [Filters.AccessTokenAuthorization(true)]
        public JObject PaytmTesting(PaytmTestingInput encInfo)
        {

            Dictionary<string, object> body = new Dictionary<string, object>();
            Dictionary<string, string> head = new Dictionary<string, string>();
            Dictionary<string, object> requestBody = new Dictionary<string, object>();

            Dictionary<string, string> txnAmount = new Dictionary<string, string>();
            txnAmount.Add("value", "1.00");
            txnAmount.Add("currency", "INR");

            Dictionary<string, string> userInfo = new Dictionary<string, string>();
            userInfo.Add("custId", "cust_001");

            body.Add("requestType", "Payment");
            body.Add("mid", "YOUR_STAGING_MID");
            body.Add("websiteName", "APPSTAGING");
            body.Add("orderId", encInfo.OrderID);
            body.Add("txnAmount", txnAmount);
            body.Add("userInfo", userInfo);
            body.Add("callbackUrl", "https://securegw-stage.paytm.in/theia/paytmCallback?ORDER_ID" + encInfo.OrderID);

            // The signature covers the serialized body alone. Body must not change after this
            // line, or the signed text would differ from what is sent.
            string checksum = Checksum.generateSignature(JsonConvert.SerializeObject(body), "YOUR_STAGING_MERCHANT_KEY");
            head.Add("signature", checksum);
            requestBody.Add("body", body);
            requestBody.Add("head", head);
            // The final payload nests the already-signed body next to the head.
            string post_data = JsonConvert.SerializeObject(requestBody);
            // for Staging
            string url = System.Configuration.ConfigurationManager.AppSettings["PaytmStagingURL"] + "/theia/api/v1/initiateTransaction?mid=YOUR_STAGING_MID&orderId=" + encInfo.OrderID;



            HttpWebRequest webRequest =
                   (HttpWebRequest)WebRequest.Create(url);
            webRequest.Method = "POST";
            webRequest.ContentType = "application/json";
            // ContentLength is the character count. It matches the UTF-8 bytes StreamWriter sends
            // only when every character is ASCII.
            webRequest.ContentLength = post_data.Length;

            using (StreamWriter requestWriter = new StreamWriter(webRequest.GetRequestStream()))
            {
                requestWriter.Write(post_data);
            }

            string responseData = string.Empty;

            // GetResponse throws WebException for error statuses; it is not caught here, so it
            // reaches the framework.
            using (StreamReader responseReader =
                      new StreamReader(webRequest.GetResponse().GetResponseStream()))
            {
                responseData = responseReader.ReadToEnd();
            }

            // Parsing throws if the reply is not a JSON object.
            return JObject.Parse(responseData);
        }
     
        /// <summary>
        /// Same flow as PaytmTesting but with the production merchant values, website name
        /// "DEFAULT", and the base URL from the PaytmLiveURL setting.
        /// </summary>
        [AcceptVerbs("POST")]
        [ActionName("PaytmTokenLive")]
        [Filters.AccessTokenAuthorization(true)]
        public JObject PaytmLive(PaytmTestingInput encInfo)
        {

            Dictionary<string, object> body = new Dictionary<string, object>();
            Dictionary<string, string> head = new Dictionary<string, string>();
            Dictionary<string, object> requestBody = new Dictionary<string, object>();

            Dictionary<string, string> txnAmount = new Dictionary<string, string>();
            txnAmount.Add("value", "1.00");
            txnAmount.Add("currency", "INR");

            Dictionary<string, string> userInfo = new Dictionary<string, string>();
            userInfo.Add("custId", "cust_001");

            body.Add("requestType", "Payment");
            body.Add("mid", "YOUR_PRODUCTION_MID");
            body.Add("websiteName", "DEFAULT");
            body.Add("orderId", encInfo.OrderID);
            body.Add("txnAmount", txnAmount);
            body.Add("userInfo", userInfo);
            body.Add("callbackUrl", "https://secure.paytmpayments.com/theia/paytmCallback?ORDER_ID" + encInfo.OrderID);

            // As in the staging flow, the signature is over the body's JSON, so body stays fixed
            // from here on.
            string checksum = Checksum.generateSignature(JsonConvert.SerializeObject(body), "YOUR_PRODUCTION_MERCHANT_KEY");
            head.Add("signature", checksum);
            requestBody.Add("body", body);
            requestBody.Add("head", head);
            string post_data = JsonConvert.SerializeObject(requestBody);

            // for Production 
             string url = System.Configuration.ConfigurationManager.AppSettings["PaytmLiveURL"] + "/theia/api/v1/initiateTransaction?mid=YOUR_PRODUCTION_MID&orderId=" + encInfo.OrderID;



            HttpWebRequest webRequest =
                   (HttpWebRequest)WebRequest.Create(url);
            webRequest.Method = "POST";
            webRequest.ContentType = "application/json";
            webRequest.ContentLength = post_data.Length;

            using (StreamWriter requestWriter = new StreamWriter(webRequest.GetRequestStream()))
            {
                requestWriter.Write(post_data);
            }

            string responseData = string.Empty;

            using (StreamReader responseReader =
                      new StreamReader(webRequest.GetResponse().GetResponseStream()))
            {
                responseData = responseReader.ReadToEnd();
            }

            return JObject.Parse(responseData);
        }

        /// <summary>
        /// Returns policy text from the data layer. Each row overwrites Terms, so the last row's
        /// PolicyDescription wins, and no rows leaves Terms unset.
        /// </summary>
        [HttpPost]
        [Route("MObAleoStrPolicie")]
        [Filters.AccessTokenAuthorization(true)]
        public MObAleoStrPolicie MObAleoStrPolicie()
        {
            MObAleoStrPolicie output = new MObAleoStrPolicie();

            DataTable dt = SSDal.SSDal.Instance.CommonService.MObAleoStrPolicie(GetEnvironment);

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    output.Terms = dr["PolicyDescription"].ToString();
                }
            }


            return output;
        }
        /// <summary>
        /// Returns one security question and answer. As with the policy text, fields are
        /// overwritten per row, so only the last row is kept.
        /// </summary>
        [HttpPost]
        [Route("MobSecuAnswer")]
        [Filters.AccessTokenAuthorization(true)]
        public MobSecuAnswerop MobSecuAnswer(MobSecuAnswer obj)
        {
            MobSecuAnswerop output = new MobSecuAnswerop();

            DataTable dt = SSDal.SSDal.Instance.CommonService.MobSecuAnswer(GetEnvironment, obj);

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    output.result = dr["result"].ToString();
                    output.QuestionId = dr["QuestionId"].ToString();
                    output.Question = dr["Question"].ToString();
                    output.Answer = dr["Answer"].ToString();
                }
            }


            return output;
        }
        /// <summary>
        /// Passes the request to the data layer only when UserId is present and returns its result
        /// as 200. An empty UserId gives 404.
        /// </summary>
        [HttpPost]
        [Route("MobUpdateAppNot")]
        [Filters.AccessTokenAuthorization(true)]
        public IHttpActionResult MobUpdateAppNot(CustLogin_Input encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.UserId))
                {
                    return Ok(SSDal.SSDal.Instance.CommonService.MobUpdateAppNot(GetEnvironment, encInfo));
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception e)
            {
                HttpResponseMessage response = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = e.Message
                };
                return ResponseMessage(response);
            }
        }
        /// <summary>
        /// Writes a base64 profile picture to the configured folder under a generated name, then
        /// records that name through the data layer. The returned imagePath is built from
        /// profilepiclocation plus the file name.
        /// </summary>
        [HttpPost]
        [Route("MobUpdateProfilePic")]
        [Filters.AccessTokenAuthorization(true)]
        public PaymentPGWResponseOP MobUpdateProfilePic(MobProfilePic obj)
        {
            PaymentPGWResponseOP profilePicResult = new PaymentPGWResponseOP();
            try
            {
                if (!string.IsNullOrEmpty(obj.FBONo))
                {
                    // A null ImageData passes this check; FromBase64String then throws and the
                    // outer catch returns FAILED with the exception message.
                    if (obj.ImageData != "")
                    {
                        string guid = Guid.NewGuid().ToString();
                        byte[] imageBytes = Convert.FromBase64String(obj.ImageData);

                        string astring = "ProfPic_" + guid;
                        // "ProfPic_" is eight characters, so ten guid characters remain, e.g.
                        // "ProfPic_3f2a9c1e-7.jpg".
                        obj.ImageData = astring.Substring(0, 18) + ".jpg";
                        try
                        {
                            MemoryStream ms = new MemoryStream(imageBytes);
                            // FileMode.Create overwrites any existing file with the same name in
                            // the ProfilePicFolder directory under the site root.
                            FileStream fs = new FileStream
                           (Path.Combine(HostingEnvironment.MapPath("~/" + System.Configuration.ConfigurationManager.AppSettings["ProfilePicFolder"]), obj.ImageData), FileMode.Create);
                            ms.WriteTo(fs);
                            ms.Close();
                            fs.Close();
                            fs.Dispose();
                            profilePicResult.Status = "OK";
                        }
                        catch (Exception e)
                        {
                            // A write failure leaves Status "FAILED", so the data layer update
                            // below is skipped.
                            profilePicResult.Status = "FAILED";
                            profilePicResult.Msg = e.Message;
                        }

                        if (profilePicResult.Status == "OK")
                        {
                            DataTable dt = SSDal.SSDal.Instance.CommonService.MobUpdateProfilePic(GetEnvironment, obj);

                            if (dt.Rows.Count > 0)
                            {
                                 // Status and Msg come straight from the first row. imagePath is
                                 // set whenever a row exists, even if its Result is not a success
                                 // value.
                                 profilePicResult.Status = Convert.ToString(dt.Rows[0]["Result"]);
                                 profilePicResult.Msg = Convert.ToString(dt.Rows[0]["Message"]);
                                profilePicResult.imagePath = profilepiclocation + obj.ImageData;
                            }
                            else
                            {
                                profilePicResult.Status = "FAILED";
                                profilePicResult.Msg = "Something Went Wrong";
                                profilePicResult.imagePath = "";
                            }
                        }
                    }
                    else
                    {
                        profilePicResult.Status = "FAILED";
                        profilePicResult.Msg = "Invalid Input";
                    }
                }
                else
                {
                    profilePicResult.Status = "FAILED";
                    profilePicResult.Msg = "Invalid Input";
                }


            }
            catch (Exception ex)
            {
                profilePicResult.Status = "FAILED";
                profilePicResult.Msg = ex.Message;
            }

            return profilePicResult;
        }
        /// <summary>
        /// The only action here that passes false to the access-token filter.
        /// </summary>
        [HttpPost]
        [Route("MobCustLogout")]
        [Filters.AccessTokenAuthorization(false)]
        public IHttpActionResult MobCustLogout(MobCustLogoutIn obj)
        {
            
            // LoginAs is forced to MobileApp, overriding any value the client sent; a null obj
            // throws here.
            obj.LoginAs = Constants.LoginAs.MobileApp;

            return Ok(SSDal.SSDal.Instance.CommonService.MobCustLogout(GetEnvironment, obj));
        }
    }
}
