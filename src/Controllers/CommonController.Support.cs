/*
 * Exposes web API actions that pass each request model, along with GetEnvironment, to
 * SSDal.Instance.CommonService and return what comes back. Some actions return the data layer's
 * output unchanged: a DataTable, a DataSet, or JSON text parsed into a JObject. The Mob-prefixed
 * list actions instead copy every row of a DataTable into typed output objects, converting each
 * column to a string, int or bool. Actions with a try/catch turn any exception into a 500 whose
 * reason phrase is the exception message, while those without one let errors reach the framework.
 * SaveCustomerTicket saves a ticket, then calls SendMailToAdmin to mail a template filled from the
 * saved row, and only then marks the ticket's email status.
 */
namespace SyneLin.Controllers
{
    using SyneLin.Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using SSDal;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Web;
    using System.Web.Hosting;
    using System.Web.Http;
    using System.Xml.Linq;
    using System.Net.Http.Headers;
    using SyneLin.Filters;
    using Paytm;

    public partial class CommonController : ApiController
    {
        /// <summary>
        /// It is used to bind the Lauch data for mobile. 
        /// It includes Category, SubCategory, Products, Homebanner, Cetegoty banner.
        /// </summary>
        [HttpPost]
        [Route("MobLaunchDataJson")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult MobLaunchDataJson(MobLaunchDataIn obj)
        {
            // Exceptions from the data layer and from JSON parsing both land in the catch below,
            // so the client gets a 500 instead of an unhandled error.
            try
            {
                // A null body, which Web API gives when nothing in the request binds to
                // MobLaunchDataIn, returns 404 without calling the data layer.
                if (obj != null)
                {
                    string content = SSDal.Instance.CommonService.MobLaunchDataJson(GetEnvironment, obj);

                    // JObject.Parse accepts only a JSON object. If content is a top-level array or
                    // malformed text, it throws, and the catch turns that into a 500.
                    var json = JObject.Parse(content);

                    // Returning a JObject rather than the raw string keeps the formatter from
                    // writing the payload as one quoted JSON string.
                    return Ok(json);
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception ex)
            {
                // The response has no body. The exception message becomes the reason text on the
                // status line, which is all the client sees of the failure.
                HttpResponseMessage httpResponseMessage = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };

                return ResponseMessage(httpResponseMessage);
            }


        }

        /// <summary>
        /// It is used to Bind the Products based on Products Tactics
        /// </summary>
        [HttpPost]
        [Route("MobGetProductListAllJson")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult MobGetProductListAllJson(MobGetProductListAll obj)
        {
            // Same flow as MobLaunchDataJson: call the data layer, parse its JSON text into an
            // object, and map null input to 404 and exceptions to 500.
            try
            {
                if (obj != null)
                {
                    string content = SSDal.Instance.CommonService.MobGetProductListAllJson(GetEnvironment, obj);

                    var json = JObject.Parse(content);

                    return Ok(json);
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception ex)
            {
                HttpResponseMessage httpResponseMessage = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };

                return ResponseMessage(httpResponseMessage);
            }
        }

        /// <summary>
        /// It is used to Bind the FBO Details based on FboNo or MobileNo
        /// </summary>
        [HttpPost]
        [Route("MobgetFBODetailsPwd")]
        [AccessTokenAuthorization(true)]
        public MobgetFBODetailsoutput MobgetFBODetailsPwd(MobgetFBODetailsIn obj)
        {
            // There is no try/catch here, so a data-layer exception or a missing column propagates
            // out of the action to the framework.
            MobgetFBODetailsoutput result = new MobgetFBODetailsoutput();
            DataTable dt = SSDal.Instance.CommonService.MobgetFBODetailsPwd(GetEnvironment, obj);
        
            // An empty table skips the loop and returns the freshly constructed result. The client
            // cannot tell "no match" from "no data" except by the list contents.
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    MobgetFBODetails Output = new MobgetFBODetails();
                    // The DataRow indexer throws ArgumentException if the column is absent. A
                    // DBNull value becomes an empty string through ToString, so a null Email comes
                    // back as "".
                    Output.FBoId = dr["FBoId"].ToString();
                    Output.FirstName = dr["FirstName"].ToString();
                    Output.Email = dr["Email"].ToString();
                    Output.Mobile1 = dr["Mobile1"].ToString();
                    Output.Mobile2 = dr["Mobile2"].ToString();
                    Output.Address1 = dr["Address1"].ToString();
                    Output.Address2 = dr["Address2"].ToString();
                    Output.Pincode = dr["Pincode"].ToString();
                    Output.StateId = dr["StateId"].ToString();
                    Output.CountryId = dr["CountryId"].ToString();
                    Output.CityId = dr["CityId"].ToString();
                    Output.CountryName = dr["CountryName"].ToString();
                    Output.StateName = dr["StateName"].ToString();
                    Output.CityName = dr["CityName"].ToString();
                    Output.Level = dr["Level"].ToString();
                    Output.PANNo = dr["PANNo"].ToString();
                    // If these are DateTime columns, ToString formats them with the server's
                    // current culture, so the text format depends on server settings.
                    Output.DateOfBirth = dr["DateOfBirth"].ToString();
                    Output.DateOfJoin = dr["DateOfJoin"].ToString();
                    Output.FBOAvalBal = dr["FBOAvalBal"].ToString();
                    Output.AAdharCardNo = dr["AAdharCardNo"].ToString();
                    Output.KYCStatus = dr["KYCStatus"].ToString();
                    Output.ProfPic = dr["ProfPic"].ToString();
                    Output.FullAddress = dr["FullAddress"].ToString();


                    // One output entry is added per row, in the order the data layer returned the
                    // rows.
                    result.getFBODetails.Add(Output);
                }
            }

            return result;
        }


        /// <summary>
        /// It is used to Bind the create order shipping address
        /// </summary>
        [HttpPost]
        [Route("MobGetShippingDetailsPwd")]
        [AccessTokenAuthorization(true)]
        public List<MobGetShippingDetailsOutput> MobGetShippingDetailsPwd(MobGetShippingDetailsIn obj)
        {
            // A plain list is returned, so an empty table gives the client an empty JSON array.
            List<MobGetShippingDetailsOutput> result = new List<MobGetShippingDetailsOutput>();
            DataTable dt = SSDal.Instance.CommonService.MobGetShippingDetailsPwd(GetEnvironment, obj);

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Every field is sent as text. If Checked, IsDefault or IsActive are bit
                    // columns, they arrive as "True" or "False" rather than JSON booleans.
                    result.Add(new MobGetShippingDetailsOutput
                    {
                        ShipID = dr["ShipID"].ToString(),
                        Name = dr["Name"].ToString(),
                        Residence = dr["Residence"].ToString(),
                        MobileNo = dr["MobileNo"].ToString(),
                        StateId = dr["StateId"].ToString(),
                        StateName = dr["StateName"].ToString(),
                        CityId = dr["CityId"].ToString(),
                        CityName = dr["CityName"].ToString(),
                        PINID = dr["PINID"].ToString(),
                        Pincode = dr["Pincode"].ToString(),
                        Checked = dr["Checked"].ToString(),
                        GSTIN = dr["GSTIN"].ToString(),
                        Mobile2 = dr["Mobile2"].ToString(),
                        Email = dr["Email"].ToString(),
                        PostOfficeId = dr["PostOfficeId"].ToString(),
                        PostOffice = dr["PostOffice"].ToString(),
                        IsDefault = dr["IsDefault"].ToString(),
                        Status = dr["Status"].ToString(),
                        IsActive = dr["IsActive"].ToString()
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// It is used to Bind the FBO Inventory.
        /// </summary>
        [HttpPost]
        [Route("MobGetFBOInvListPwd")]
        [AccessTokenAuthorization(true)]
        public MobGetFBOInvList_output MobGetFBOInvListPwd(MobGetFBOInvList_inputs obj)
        {
            // Maps invoice rows to output objects. There is no try/catch, so any exception
            // propagates.
            MobGetFBOInvList_output result = new MobGetFBOInvList_output();

            DataTable dt = SSDal.Instance.CommonService.MobGetFBOInvListPwd(GetEnvironment, obj);
            
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    MobGetFBOInvList Output = new MobGetFBOInvList();
                    Output.OrderNo = dr["OrderNo"].ToString();
                    Output.VoucherNo = dr["VoucherNo"].ToString();
                    Output.InvDate = dr["InvDate"].ToString();
                    Output.BranchName = dr["BranchName"].ToString();
                    Output.TotQty = dr["TotQty"].ToString();
                    Output.TotItemsCC = dr["TotItemsCC"].ToString();
                    Output.DeliveryCharges = dr["DeliveryCharges"].ToString();
                    Output.NetAmt = dr["NetAmt"].ToString();
                    Output.InvPriceType = dr["InvPriceType"].ToString();
                    Output.InvDeliveryType = dr["InvDeliveryType"].ToString();
                    Output.InvDeliveryStatus = dr["InvDeliveryStatus"].ToString();
                    Output.PaymentStatusResult = dr["PaymentStatusResult"].ToString();
                    // Here the property names differ from the source columns: DeliveryPatner is
                    // read from CourierName and TrackNo from ReferenceNo. Renaming either column
                    // requires changing these lines.
                    Output.DeliveryPatner = dr["CourierName"].ToString();
                    Output.TrackNo = dr["ReferenceNo"].ToString();
                    Output.InvId = dr["InvId"].ToString();
                    Output.EncryInvId = dr["EncryInvId"].ToString();
                    Output.TrackURL = dr["TrackURL"].ToString();
                    Output.ReceiptNo = dr["ReceiptNo"].ToString();
                    Output.ReceiptVoucherNo = dr["ReceiptVoucherNo"].ToString();
                   
                    result.MobGetFBOInvList.Add(Output);
                }
            }

            return result;
        }


        /// <summary>
        /// It is used to login into mobile site
        /// </summary>
        [HttpPost]
        [Route("MobCustLoginPwd")]
        [AccessTokenAuthorization(true)]
        public MobCustLoginResult MobCustLoginPwd(MobCustLoginIn obj)
        {
            // The result is created before the try so the catch can fill in FAILED. Because of
            // that, this action returns a result object even when an exception occurs inside the
            // try.
            MobCustLoginResult result = new MobCustLoginResult();
            try
            {
                // Only the first row of the first table is read. Any other tables or rows in the
                // DataSet are ignored.
                DataSet ds = SSDal.Instance.CommonService.MobCustLoginPwd(GetEnvironment, obj);

                // This covers both a DataSet with no tables and an empty first table, each
                // reported as FAILED with "No Data Found".
                if (ds.Tables.Count > 0 && (ds.Tables[0].Rows.Count > 0))
                {
                    // The Res column chooses the branch: SUCCESS fills the user fields,
                    // UPDATEPASSWORD fills the password-rule fields, and any other value returns
                    // only the message, status and OTP.
                    if (ds.Tables[0].Rows[0]["Res"].ToString() == "SUCCESS")
                    {
                        result.Res = ds.Tables[0].Rows[0]["Res"].ToString();
                        result.Msg = ds.Tables[0].Rows[0]["Msg"].ToString();
                        // Convert.ToInt32 on the string form parses "42" to 42. An empty string
                        // from a DBNull throws FormatException, which the catch reports as FAILED.
                        result.Id = Convert.ToInt32(ds.Tables[0].Rows[0]["Id"].ToString());
                        result.UserNo = ds.Tables[0].Rows[0]["UserNo"].ToString();
                        result.FirstName = ds.Tables[0].Rows[0]["FirstName"].ToString();
                        result.UserType = Convert.ToInt32(ds.Tables[0].Rows[0]["UserType"].ToString());
                        result.Pincode = ds.Tables[0].Rows[0]["Pincode"].ToString();
                        result.FNumber = ds.Tables[0].Rows[0]["FNumber"].ToString();
                        result.MOBILEOTPExpired = Convert.ToInt32(ds.Tables[0].Rows[0]["MOBILEOTPExpired"].ToString());
                        result.StockRDOID = ds.Tables[0].Rows[0]["StockRDOID"].ToString();

                        if (ds.Tables[0].Rows[0]["OTP"].ToString() != "")
                        {
                            string MobileNumber = ds.Tables[0].Rows[0]["MobileNo"].ToString();
                            string SMSMessage = ds.Tables[0].Rows[0]["SMSMessage"].ToString();

                            if (obj.Type == 1 && ds.Tables[0].Rows[0]["Email"].ToString() != "")
                            {
                                string FirstName = ds.Tables[0].Rows[0]["FirstName"].ToString();
                                string OTP = ds.Tables[0].Rows[0]["OTP"].ToString();
                                string Email = ds.Tables[0].Rows[0]["Email"].ToString();
                            }
                            if (obj.Type == 5 && ds.Tables[0].Rows[0]["Email"].ToString() != "")
                            {
                                string FirstName = ds.Tables[0].Rows[0]["FirstName"].ToString();
                                string OTP = ds.Tables[0].Rows[0]["OTP"].ToString();
                                string Email = ds.Tables[0].Rows[0]["Email"].ToString();
                            }
                        }
                    }
                    else if (ds.Tables[0].Rows[0]["Res"].ToString() == "UPDATEPASSWORD")
                    {
                        // This reads "MSG" while the success branch reads "Msg".
                        // DataColumnCollection lookups fall back to a case-insensitive match, so
                        // both resolve to the same column unless two column names differ only by
                        // case.
                        result.Msg = ds.Tables[0].Rows[0]["MSG"].ToString();
                        // This branch leaves Pincode, UserType and the other success-only fields
                        // at their defaults and returns the validation flags and message texts
                        // instead.
                        result.Res = ds.Tables[0].Rows[0]["Res"].ToString();
                        result.Id = Convert.ToInt32(ds.Tables[0].Rows[0]["Id"].ToString());
                        result.UserNo = ds.Tables[0].Rows[0]["UserNo"].ToString();
                        result.FirstName = ds.Tables[0].Rows[0]["FirstName"].ToString();
                        result.LastName = ds.Tables[0].Rows[0]["LastName"].ToString();
                        result.ContentText = ds.Tables[0].Rows[0]["ContentText"].ToString();
                        result.isFirstName = ds.Tables[0].Rows[0]["isFirstName"].ToString();
                        result.isLastName = ds.Tables[0].Rows[0]["isLastName"].ToString();
                        result.ContentTextMsg = ds.Tables[0].Rows[0]["ContentTextMsg"].ToString();
                        result.FirstNameMsg = ds.Tables[0].Rows[0]["FirstNameMsg"].ToString();
                        result.LastNameMsg = ds.Tables[0].Rows[0]["LastNameMsg"].ToString();
                        result.isConsecutiveNumber = ds.Tables[0].Rows[0]["isConsecutiveNumber"].ToString();
                        result.ConsecutiveMsg = ds.Tables[0].Rows[0]["ConsecutiveMsg"].ToString();

                    }
                    else
                    {
                        // Id and the user fields stay at their defaults in this branch.
                        result.Msg = ds.Tables[0].Rows[0]["MSG"].ToString();
                        result.Res = ds.Tables[0].Rows[0]["Res"].ToString();
                        result.OTP = ds.Tables[0].Rows[0]["OTP"].ToString();
                    }
                }
                else
                {
                    // Res and Msg are set explicitly here so the client always gets a status
                    // string when no row comes back.
                    result.Res = "FAILED";
                    result.Msg = "No Data Found";
                }

            }
            catch (Exception ex)
            {
                // The message is appended with no separator. A FormatException from
                // Convert.ToInt32 gives "Error occuredInput string was not in a correct format."
                result.Res = "FAILED";
                result.Msg = "Error occured" + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Takes no input. With Web API's Json.NET formatter, the DataTable is written as an array
        /// of objects, one per row, keyed by column name.
        /// </summary>
        [HttpGet]
        [Route("GetDocumentList")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetDocumentList()
        {
            try
            {
                DataTable dtdoc = SSDal.Instance.CommonService.GetDocumentList(GetEnvironment);

                return Ok(dtdoc);
            }
            catch (Exception ex)
            {
                HttpResponseMessage httpResponseMessage = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };

                return ResponseMessage(httpResponseMessage);
            }
        }

        /// <summary>
        /// The order matters: save the ticket, mail the admin, then mark the email status. If the
        /// mail call throws, the ticket stays saved but its status is not updated, and the client
        /// gets a 500.
        /// </summary>
        [HttpPost]
        [Route("SaveCustomerTicket")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult SaveCustomerTicket(EncParam encInfo)
        {
            try
            {
                // A null encInfo makes this line throw NullReferenceException, which becomes a
                // 500. An empty Info string returns 404 instead.
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataTable datatable = SSDal.Instance.CommonService.SaveCustomerTicket(GetEnvironment, encInfo);

                    // When the save returns no rows, no mail is sent and the empty table is still
                    // returned with 200.
                    if (datatable.Rows.Count > 0)
                    {
                        SendMailToAdmin(datatable);
                        // Only the first row's CustomerTicketID is used. Field<int> throws
                        // InvalidCastException if that value is DBNull or not an int.
                        SSDal.Instance.CommonService.UpdateEmailStatus(GetEnvironment, datatable.Rows[0].Field<int>("CustomerTicketID"));

                    }
                    return Ok(datatable);
                }
                else 
                {
                    return NotFound();
                }
            }
            catch (Exception ex)
            {
                HttpResponseMessage httpResponseMessage = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };

                return ResponseMessage(httpResponseMessage);
            }
        }

        /// <summary>
        /// Uses the same encrypted-parameter guard as SaveCustomerTicket: empty Info returns 404,
        /// and exceptions return 500.
        /// </summary>
        [HttpPost]
        [Route("GetSearchDirectSellar")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetSearchDirectSellar(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataTable datatable = SSDal.Instance.CommonService.GetSearchDirectSellar(GetEnvironment, encInfo);


                    return Ok(datatable);
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception ex)
            {
                HttpResponseMessage httpResponseMessage = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };

                return ResponseMessage(httpResponseMessage);
            }
        }

        /// <summary>
        /// Row-mapping counterpart of GetSearchDirectSellar that returns only FBONo, FirstName,
        /// LastName and City per row. There is no try/catch, so errors propagate.
        /// </summary>
        [HttpPost]
        [Route("MobGetSearchDirectSellar")]
        [AccessTokenAuthorization(true)]
        public MobGetFBOSearchResponce MobGetSearchDirectSellar(FBOSearch obj)
        {
            MobGetFBOSearchResponce result = new MobGetFBOSearchResponce();
            DataTable dt = SSDal.Instance.CommonService.MobGetSearchDirectSellar(GetEnvironment, obj);

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    MobGetFBOSearch Output = new MobGetFBOSearch();
                    Output.FBONo = dr["FBONo"].ToString();
                    Output.FirstName = dr["FirstName"].ToString();
                    Output.LastName = dr["LastName"].ToString();
                    Output.City = dr["City"].ToString();
                    result.MobFBOSearchList.Add(Output);
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike the neighbouring actions, this does not check Info, so encInfo goes to the data
        /// layer as received, even if it is null or empty.
        /// </summary>
        [HttpPost]
        [Route("GetQueryTypes")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetQueryTypes(EncParam encInfo)
        {
            try
            {
                DataTable datatable = SSDal.Instance.CommonService.GetQueryTypes(GetEnvironment, encInfo);


                return Ok(datatable);
            }
            catch (Exception ex)
            {
                HttpResponseMessage httpResponseMessage = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };

                return ResponseMessage(httpResponseMessage);
            }
        }
        /// <summary>
        /// Fills the ContactInfoMail template with values from the first row of info and sends it
        /// to the configured admin address. The caller must pass at least one row, because Rows[0]
        /// on an empty table throws IndexOutOfRangeException.
        /// </summary>
        public static void SendMailToAdmin(DataTable info)
        {
            string MSGBODY = "";

            // The template file is read from disk on every call. Substitutions change only this
            // in-memory copy, so the file's placeholders survive for the next call.
            XDocument XDOC = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
            // This query runs lazily. It is first enumerated in the loop below, after the CDATA
            // replacements, so the description it reads already contains the substituted values.
            var templateData = from template in XDOC.Descendants("EmailTemplates").Descendants("ContactInfoMail") select template;

            // This collects CDATA nodes from the whole document, not just ContactInfoMail.
            // Placeholders in other templates are also replaced, though only in memory.
            var cdataNodes = from node in XDOC.DescendantNodes().OfType<XCData>() select node;

            // Setting Value alters node text but not the tree structure, so enumeration continues
            // without a collection-modified error.
            foreach (XCData nd in cdataNodes)
            {
                // ToString serialises the node with its CDATA markers, so a node matches only when
                // its entire content is exactly the placeholder. A section like "Dear @Name" is
                // left untouched.
                if (nd.ToString() == "<![CDATA[@FBONumber]]>")
                {
                    // Field<string> returns null for DBNull, so a null or empty FBONumber is
                    // replaced with fallback text instead of leaving the field blank.
                    nd.Value = !string.IsNullOrEmpty(info.Rows[0].Field<string>("FBONumber")) ? info.Rows[0].Field<string>("FBONumber") : "FBO Number not available";
                }
                if (nd.ToString() == "<![CDATA[@Name]]>")
                {
                    // These values get no fallback. Name, EmailId, MobileNumber and Description
                    // must be non-null, because setting an XText's Value to null throws
                    // ArgumentNullException.
                    nd.Value = info.Rows[0].Field<string>("Name");
                }
                if (nd.ToString() == "<![CDATA[@EmailId]]>")
                {
                    nd.Value = info.Rows[0].Field<string>("EmailId");
                }
                if (nd.ToString() == "<![CDATA[@MobileNumber]]>")
                {
                    nd.Value = info.Rows[0].Field<string>("MobileNumber");
                }
                if (nd.ToString() == "<![CDATA[@Description]]>")
                {
                    nd.Value = info.Rows[0].Field<string>("Description");
                }

            }
            // With several ContactInfoMail elements, the last one's description wins. With none,
            // the body stays "". If the element has no description child, the string cast yields
            // null.
            foreach (XElement xle in templateData)
            {
                MSGBODY = (string)xle.Element("description");
            }
            // The DefaultToEmailID app setting must exist; a missing key returns null, and calling
            // ToString on it throws.
            string ToEmailid = ConfigurationManager.AppSettings["DefaultToEmailID"].ToString();
            
            EmailData mailData = new EmailData();
            mailData.To = ToEmailid;
            // The submitter's address goes on CC and later ReplyTo, so the submitter receives a
            // copy of the mail.
            mailData.CC = info.Rows[0].Field<string>("EmailId");
            // The subject joins the ticket number and subquery. For example, TicketNumber "T100"
            // and SubQuery "Billing" give "T100 : Billing".
            mailData.Subject = info.Rows[0].Field<string>("TicketNumber") +" : " + info.Rows[0].Field<string>("SubQuery");
            mailData.MailBody = MSGBODY;

            var smtpSettings = SetSMTPAloeSettings();
            // ReplyTo is set on the object returned by SetSMTPAloeSettings before it is passed to
            // SendMail_SOLSANIX together with the message data.
            smtpSettings.ReplyTo = info.Rows[0].Field<string>("EmailId");

            SendMail_SOLSANIX(smtpSettings, mailData);

        }
        /// <summary>
        /// This is the only action here with AccessTokenAuthorization(false), and it has no
        /// try/catch. rdo has no default, so Web API action selection needs it in the query string,
        /// while skus and category default to "".
        /// </summary>
        [HttpGet]
        [Route("GetProductStockList")]
        [AccessTokenAuthorization(false)]
        public IHttpActionResult GetProductStockList(string rdo ,string skus="",string category="")
        {
           

            DataTable datatable = SSDal.Instance.CommonService.GetProductStockList(GetEnvironment, rdo, skus, category);
            return Ok(datatable);
        }

        /// <summary>
        /// Uses the same pattern as GetSearchDirectSellar: empty Info returns 404, and an exception
        /// returns a 500 carrying its message.
        /// </summary>
        [HttpPost]
        [Route("GetMaxAvalQtyBasedOnFBo")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetMaxAvalQtyBasedOnFBo(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataTable datatable = SSDal.Instance.CommonService.GetMaxAvalQtyBasedOnFBo(GetEnvironment, encInfo);
                    return Ok(datatable);
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception ex)
            {
                HttpResponseMessage httpResponseMessage = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };

                return ResponseMessage(httpResponseMessage);
            }
        }

        /// <summary>
        /// With Json.NET, the returned DataSet is written as an object with one property per table
        /// name, each holding an array of row objects.
        /// </summary>
        [HttpGet]
        [Route("GetReceiptDetailsBasedOnReceiptId")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetReceiptDetailsBasedOnReceiptId(string receiptNumber)
        {
            try
            {
                // A missing or empty receiptNumber query value returns 404 before the data layer
                // is called.
                if (!string.IsNullOrEmpty(receiptNumber))
                {
                    DataSet ds = SSDal.Instance.CommonService.GetReceiptDetailsBasedOnReceiptId(GetEnvironment, receiptNumber);
                    return Ok(ds);
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception ex)
            {
                HttpResponseMessage httpResponseMessage = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };

                return ResponseMessage(httpResponseMessage);
            }
        }

        /// <summary>
        /// Typed counterpart of GetMaxAvalQtyBasedOnFBo. There is no try/catch, so a conversion
        /// failure on any row ends the request with an error.
        /// </summary>
        [HttpPost]
        [Route("MobGetMaxAvalQtyBasedOnFBo")]
        [AccessTokenAuthorization(true)]
        public MobGetMaxAvlQtyResponse MobGetMaxAvalQtyBasedOnFBo(GetMaxAvalQty obj)
        {
            MobGetMaxAvlQtyResponse result = new MobGetMaxAvlQtyResponse();
            DataTable dt = SSDal.Instance.CommonService.MobGetMaxAvalQtyBasedOnFBo(GetEnvironment, obj);

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    MobGetMaxAvalQty Output = new MobGetMaxAvalQty();
                    // Each int column is parsed from its string form. A DBNull becomes "", which
                    // throws FormatException, so these columns must never be null.
                    Output.fboid = Convert.ToInt32(dr["fboid"].ToString());
                    Output.productid = Convert.ToInt32(dr["productid"].ToString());
                    Output.maxallowedquantity = Convert.ToInt32(dr["maxallowedquantity"].ToString());
                    Output.quantity = Convert.ToInt32(dr["quantity"].ToString());
                    Output.reservedquantity = Convert.ToInt32(dr["reservedquantity"].ToString());
                    Output.total = Convert.ToInt32(dr["total"].ToString());
                    // Convert.ToBoolean accepts only "True" or "False", ignoring case and
                    // surrounding spaces. A bit column's ToString yields those values, but text
                    // such as "1" throws FormatException.
                    Output.maxallowedquantityexceeded = Convert.ToBoolean(dr["maxallowedquantityexceeded"].ToString());
                    Output.reservedquantityexceeded = Convert.ToBoolean(dr["reservedquantityexceeded"].ToString());
                    Output.availablemaxquantity = Convert.ToInt32(dr["availablemaxquantity"].ToString());
                    Output.availablereservedquantity = Convert.ToInt32(dr["availablereservedquantity"].ToString());

                    // Rows are appended in the order the data layer returned them, one entry per
                    // FBO and product row.
                    result.MobFBOMaxQtyList.Add(Output);
                }
            }

            return result;
        }

    }
}
