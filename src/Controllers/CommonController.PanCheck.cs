/*
 * Exposes token-authorised POST endpoints that check a PAN against the database and return lookup
 * lists; MOBPancheck also verifies the PAN with an external ID-search service. Both PAN endpoints
 * call the same data-access method and read up to five result tables: table 0 holds a status
 * string, and tables 1 to 4 hold dispatch options, security questions, nationalities and other
 * nationalities. Only when table 0 yields "Success" does MOBPancheck encrypt a request with
 * doEncryption, post it, and decrypt the reply with doDecryption. Those two methods derive the
 * same AES key from a token and exchange data as "base64(cipher):base64(iv)". A further endpoint
 * sends a test mail through an overload and reports the time.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SSDal;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Http;
using System.Web.Mvc;
using SyneLin.Filters;
using System.Security.Policy;
using System.Web.UI;
using System.Net.Mail;
using System.Configuration.Provider;
using System.Xml.XPath;

namespace SyneLin.Controllers
{
    public partial class CommonController : ApiController
    {
        /// <summary>
        /// If the database check returns "Success", verifies the PAN with the external service and
        /// then fills the lookup lists. Service errors are caught on their own, so the lists are
        /// still filled after a failed verification; any other exception ends in the outer catch.
        /// </summary>
        [System.Web.Http.HttpPost]
        [System.Web.Http.Route("MOBPancheck")]
        [AccessTokenAuthorization(true)]
        public MOBPancheckOP MOBPancheck(MOBPancheck obj)
        {
            MOBPancheckOP outPut = new MOBPancheckOP();
            try
            {
                DataSet myDS = SSDal.SSDal.Instance.CommonService.MOBPancheck(this.GetEnvironment, obj);
                if (myDS.Tables.Count > 0)
                {
                    if (myDS.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow l_DR in myDS.Tables[0].Rows)
                        {
                            // With several rows, the last row wins, since each pass overwrites
                            // result.
                            outPut.result = l_DR["result"].ToString();
                        }
                    }
 // The comparison is exact and case-sensitive. Any other value, including null when table 0 has no
 // rows, skips both the service call and the lists and returns only the database status.
 if (outPut.result == "Success")    
           {
                    try
                    {
                        var random = new Random();
                         // The payload JSON is built by hand from a transaction id
                         // (Random.NextDouble as text), document type "2" and the PAN exactly as
                         // supplied.
                         string txnDtls= "{\"transID\":\""+ Convert.ToString(random.NextDouble()) + "\",\"docType\":\""+"2"+"\",\"docNumber\":\"" +obj.PANNo+"\"}";

                        String key = "TRUTHSCREEN_TOKEN_PLACEHOLDER";

                     
                        // The returned "cipher:iv" string is sent unchanged as the requestData
                        // value below.
                        string insideToken = doEncryption(txnDtls,key);

        
                        
                        // These ServicePointManager settings are process-wide, so they also apply
                        // to every later HttpWebRequest in the application domain.
                        ServicePointManager.Expect100Continue = true;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        

                        // The endpoint path is appended to the base URL read from app settings.
                        var httpWebRequest = (HttpWebRequest)WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["TruthScreenURL"] + "/api/v2.2/idsearch");
                        httpWebRequest.ContentType = "application/json";
                        httpWebRequest.Method = "POST";
                        httpWebRequest.Headers.Add("username"," production@shop.example");
                        using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                        {
                            string json = "{\"requestData\":\"" + insideToken + "\"}";

                            streamWriter.Write(json);
                        }
                        // GetResponse throws WebException on a non-success HTTP status, which the
                        // catch below reports as "Invalid PAN".
                        var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                        var result1 = "";
                        using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                        {
                            result1 = streamReader.ReadToEnd();
                        }
                        // The reply must be JSON whose responseData holds the same "cipher:iv"
                        // form, decrypted with the same key that encrypted the request.
                        dynamic responseJO = JObject.Parse(result1);
                        string decrypt = doDecryption(Convert.ToString(responseJO.responseData), key);
                        dynamic resultJO = JObject.Parse(decrypt);


                        // Status "1" counts as a match, and the holder name is read from msg.Name.
                        // On any other status, msg is copied into both PANResp and result, so
                        // result stops being "Success", but the lists below are still filled.
                        if (Convert.ToString(resultJO.status) == "1")
                        {
                            outPut.PANResp = "SUCCESS";
                            outPut.PANname = Convert.ToString(resultJO.msg.Name);
                        }
                        else
                        {
                            outPut.PANResp = Convert.ToString(resultJO.msg);
                            outPut.PANname = "";
                            outPut.result = Convert.ToString(resultJO.msg);
                        }
                   } 
                    catch(Exception e)
                    {
                        // Failures while building, sending, parsing or decrypting all land here,
                        // and the exception text replaces the "Success" status.
                        outPut.PANResp = "Invalid PAN";
                        outPut.PANname = "";
                        outPut.result = e.Message;
                    }

                        // Tables 1 to 4 are read by index, so the procedure must return at least
                        // five tables; with fewer, the indexer throws and the outer catch
                        // overwrites result with the error text.
                        if (myDS.Tables[1].Rows.Count > 0)
                        {
                            foreach (DataRow l_DR in myDS.Tables[1].Rows)
                            {
                                // Each row becomes one item. Column values are copied as strings,
                                // and a DBNull cell becomes an empty string.
                                FboDispatch Item = new FboDispatch();
                                Item.Did = l_DR["Did"].ToString();
                                Item.Name = l_DR["Name"].ToString();

                                outPut.FboDispatchdetails.Add(Item);

                            }
                        }
                        if (myDS.Tables[2].Rows.Count > 0)
                        {
                            foreach (DataRow l_DR in myDS.Tables[2].Rows)
                            {
                                FboSecuQuestions Item = new FboSecuQuestions();
                                Item.SQId = l_DR["SQId"].ToString();
                                Item.Question = l_DR["Question"].ToString();

                                outPut.FboSecuQuestions.Add(Item);

                            }
                        }

                        if (myDS.Tables[3].Rows.Count > 0)
                        {
                            foreach (DataRow l_DR in myDS.Tables[3].Rows)
                            {
                                FBONationality Item = new FBONationality();
                                Item.Code = l_DR["Code"].ToString();
                                Item.Name = l_DR["Name"].ToString();

                                outPut.FBONationality.Add(Item);

                            }
                        }
                        if (myDS.Tables[4].Rows.Count > 0)
                        {
                            foreach (DataRow l_DR in myDS.Tables[4].Rows)
                            {
                                NationalityOthers Item = new NationalityOthers();
                                Item.NOId = l_DR["NOId"].ToString();
                                Item.Name = l_DR["Name"].ToString();

                                outPut.NationalityOthers.Add(Item);

                            }
                        }


                    }

                }
                // The lists and PAN fields set before an exception stay in the object returned by
                // the catch path.
                return outPut;
            }
            catch (Exception ex)
            {
                // No separator is added, so a timeout message yields e.g. "Error occuredThe
                // operation has timed out".
                outPut.result = "Error occured" + ex.Message; ;
            }
            return outPut;
        }

        /// <summary>
        /// Makes the same database call and loads the same lists as MOBPancheck, but skips the
        /// external verification, so PANResp and PANname are never assigned here.
        /// </summary>
        [System.Web.Http.HttpPost]
        [System.Web.Http.Route("MOBNoPancheck")]
        [AccessTokenAuthorization(true)]
        public MOBPancheckOP MOBNoPancheck(MOBPancheck obj)
        {
            MOBPancheckOP outPut = new MOBPancheckOP();
            try
            {
                DataSet myDS = SSDal.SSDal.Instance.CommonService.MOBPancheck(this.GetEnvironment, obj);
                if (myDS.Tables.Count > 0)
                {
                    if (myDS.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow l_DR in myDS.Tables[0].Rows)
                        {
                            outPut.result = l_DR["result"].ToString();
                        }
                    }
                    // Only a "Success" status from table 0 leads to the lists; the assignment
                    // below leaves the value unchanged.
                    if (outPut.result == "Success")
                    {
                        outPut.result = "Success";


                        // As in MOBPancheck, tables 1 to 4 are indexed directly, and a shorter
                        // data set ends in the outer catch.
                        if (myDS.Tables[1].Rows.Count > 0)
                        {
                            foreach (DataRow l_DR in myDS.Tables[1].Rows)
                            {
                                FboDispatch Item = new FboDispatch();
                                Item.Did = l_DR["Did"].ToString();
                                Item.Name = l_DR["Name"].ToString();

                                outPut.FboDispatchdetails.Add(Item);

                            }
                        }
                        if (myDS.Tables[2].Rows.Count > 0)
                        {
                            foreach (DataRow l_DR in myDS.Tables[2].Rows)
                            {
                                FboSecuQuestions Item = new FboSecuQuestions();
                                Item.SQId = l_DR["SQId"].ToString();
                                Item.Question = l_DR["Question"].ToString();

                                outPut.FboSecuQuestions.Add(Item);

                            }
                        }

                        if (myDS.Tables[3].Rows.Count > 0)
                        {
                            foreach (DataRow l_DR in myDS.Tables[3].Rows)
                            {
                                FBONationality Item = new FBONationality();
                                Item.Code = l_DR["Code"].ToString();
                                Item.Name = l_DR["Name"].ToString();

                                outPut.FBONationality.Add(Item);

                            }
                        }
                        if (myDS.Tables[4].Rows.Count > 0)
                        {
                            foreach (DataRow l_DR in myDS.Tables[4].Rows)
                            {
                                NationalityOthers Item = new NationalityOthers();
                                Item.NOId = l_DR["NOId"].ToString();
                                Item.Name = l_DR["Name"].ToString();

                                outPut.NationalityOthers.Add(Item);

                            }
                        }


                    }

                }
                return outPut;
            }
            catch (Exception ex)
            {
                // Same message format as MOBPancheck's catch: the prefix and exception text are
                // joined with no separator.
                outPut.result = "Error occured" + ex.Message; ;
            }
            return outPut;
        }

        /// <summary>
        /// Builds a 16-character IV by drawing one cryptographic random byte per character and
        /// mapping it into a 16-symbol set with modulo. For example, byte 42 gives 42 % 16 = 10,
        /// which is "!". Every symbol is ASCII, so the UTF-8 form is exactly 16 bytes, the AES
        /// block size the IV setter requires.
        /// </summary>
        protected static string getIV()
        {
            string[] chars = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "!", "@", "#", "$", "%", "^" };

            StringBuilder iv = new StringBuilder();
            using (RandomNumberGenerator rnd = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[1];
                while (iv.Length < 16)
                {
                    rnd.GetBytes(buffer);
                    int index = buffer[0] % chars.Length;
                    iv.Append(chars[index]);
                }
            }

            return iv.ToString();
        }
        /// <summary>
        /// Derives the key by hashing the token with SHA-512, writing it as 128 lowercase hex
        /// characters, and keeping the first 16. Those 16 ASCII characters become a 16-byte AES-128
        /// key used in CBC mode with a fresh IV from getIV.
        /// </summary>
        public string doEncryption(string jsonstring, string token)
        {
            var iv = getIV();

            using (System.Security.Cryptography.Aes.Create())
            {
                    RijndaelManaged rijndaelManaged = new RijndaelManaged();
                    SHA512 sha512 = SHA512.Create();
                    byte[] tokenBytes = Encoding.UTF8.GetBytes(token);

                    byte[] hashBytes = sha512.ComputeHash(tokenBytes);
                    string hash = BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLower();

                    var key = hash.Substring(0, 16);

                    byte[] keyBytes = Encoding.UTF8.GetBytes(key);
                    rijndaelManaged.Key = keyBytes;
                    byte[] ivb = Encoding.UTF8.GetBytes(iv);
                    rijndaelManaged.IV = ivb;
                    rijndaelManaged.Mode = CipherMode.CBC;
                    System.Security.Cryptography.ICryptoTransform encryptor = rijndaelManaged.CreateEncryptor();
                    byte[] bytedata = Encoding.UTF8.GetBytes(jsonstring);
                    // TransformFinalBlock pads with RijndaelManaged's default PKCS7 padding, so
                    // the output rounds up to the next multiple of 16 bytes; a 40-byte payload
                    // gives 48 bytes, and a 48-byte payload gives 64.
                    byte[] encrypted = encryptor.TransformFinalBlock(bytedata, 0, bytedata.Length);
                    var encIvKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(iv));
                    // Base64 never contains a colon, so doDecryption's Split(':') cleanly
                    // separates the ciphertext from the encoded IV.
                    return Convert.ToBase64String(encrypted) + ":" + encIvKey;
            }
        }

        /// <summary>
        /// Mirrors doEncryption: it derives the same key from the token, splits the input on the
        /// colon, and decodes the first part as ciphertext and the second as the IV. An input
        /// without a colon throws at ivKeyPair[1]. A wrong token or altered data usually throws
        /// CryptographicException when the padding is checked.
        /// </summary>
        public string doDecryption(string encryptedString,string token)
        {
            using (var memoryStream1 = new MemoryStream())
            {


                using (RijndaelManaged decryptor = new RijndaelManaged())
                {
                    SHA512 sha512 = SHA512.Create();
                    byte[] tokenBytes = Encoding.UTF8.GetBytes(token);

                    byte[] hashBytes = sha512.ComputeHash(tokenBytes);
                    string hash = BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLower();

                    var key = hash.Substring(0, 16);
                    // Only the first two parts of the split are read.
                    var ivKeyPair = encryptedString.Split(':');
                    var ivbytes = Convert.FromBase64String(ivKeyPair[1]);
                    var data = ivKeyPair[0];

                    byte[] key1 = Encoding.UTF8.GetBytes(key);
                    RijndaelManaged decryptor1 = new RijndaelManaged();
                    decryptor1.Key = key1;
                    decryptor1.IV = ivbytes;
                    decryptor1.Mode = CipherMode.CBC;
                    System.Security.Cryptography.ICryptoTransform decrypt1 = decryptor1.CreateDecryptor();
                    byte[] encrypted = Convert.FromBase64String(data);
                    byte[] decrypted1 = decrypt1.TransformFinalBlock(encrypted, 0, encrypted.Length);
                    return Encoding.UTF8.GetString(decrypted1);
                }
            }
        }

        //---------------------------- Email Testing---------------------------//
        [System.Web.Http.HttpPost]
        [System.Web.Http.Route("EmailTesting")]
        [AccessTokenAuthorization(true)]
        public EmailTestingOutput EmailTesting(EmailTestinginput obj)
        {
           // Calls an overload that takes only the address string. The confirmation text, stamped
           // with server local time, is set only if that call returns without throwing.
           EmailTestingOutput outPut = new EmailTestingOutput();
            try
            {
                EmailTesting(obj.EmailId);
                outPut.Msg = "YES MAIL RECEIVED TO :" + obj.EmailId + ", Time: " + DateTime.Now.ToString();

                return outPut;
            }
            catch (Exception ex)
            {
                // A thrown exception replaces the confirmation with the prefix and the exception
                // text joined directly.
                outPut.Msg = "Error occured" + ex.Message; ;
            }
            return outPut;
        }

    }


}
