using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Http.Formatting;
using System.Web.Http;
using SSDal;
using SyneLin.Filters;
using System.Net.Http;
using System.Web.Http.Results;
using System.Security.Cryptography;
using SyneLin.Models;
using Newtonsoft.Json;
using System.Web.Routing;
using System.Net.Http.Headers;

namespace SyneLin.Controllers
{
    public partial class CommonController : ApiController
    {
        [HttpPost]
        [Route("MobCustLogin")]
        [AccessTokenAuthorization(true)]
        public MobCustLoginResult MobCustLogin(MobCustLoginIn obj)
        {
            MobCustLoginResult objMobStateDets = new MobCustLoginResult();

            try
            {
                var user = new UserInfo();



                user.IpAddress = obj.DeviceId;

                user.UserId = !string.IsNullOrWhiteSpace(obj.UserId) ? Convert.ToString(obj.UserId) : "";


                user.LoginAs = Constants.LoginAs.MobileApp;

                string token = _jwtTokenGenerator.GenerateJwtToken(user);

                if (obj.Type == 6)
                {
                    var headers = ActionContext.Request.Headers;

                    string bearerToken = GetBearerToken(headers);

                    if (!string.IsNullOrEmpty(bearerToken))
                    {
                        var parts = bearerToken.Split(new char[] { '.' });

                        if (parts.Length == 3)
                        {

                            Dictionary<string, object> claims = GetDecodedDictionary(parts[1]);
                            object userid;
                            if (claims.TryGetValue("userId", out userid))
                            {
                                if (obj.UserId != (string)userid)
                                {
                                    return objMobStateDets;
                                }
                            }
                            else
                            {
                                return objMobStateDets;
                            }

                        }


                        else
                        {
                            return objMobStateDets;
                        }

                    }
                    else
                    {
                        return objMobStateDets;
                    }


                }
                DataSet myData = SSDal.SSDal.Instance.CommonService.MobCustLogin(this.GetEnvironment, obj, token.Split(new char[] { '.' })[2]);

                if (myData.Tables.Count > 0)
                {
                    if (myData.Tables[0].Rows.Count > 0)
                    {

                        if (myData.Tables[0].Rows[0]["Res"].ToString() == "SUCCESS" || myData.Tables[0].Rows[0]["Res"].ToString() == "VERSIONUPDATE1")
                        {

                            objMobStateDets.Res = myData.Tables[0].Rows[0]["Res"].ToString();
                            objMobStateDets.Msg = myData.Tables[0].Rows[0]["Msg"].ToString();
                            objMobStateDets.SessionValue = myData.Tables[0].Rows[0]["SessionValue"].ToString();
                            objMobStateDets.Id = Convert.ToInt32(myData.Tables[0].Rows[0]["Id"].ToString());
                            objMobStateDets.UserNo = myData.Tables[0].Rows[0]["UserNo"].ToString();
                            objMobStateDets.FirstName = myData.Tables[0].Rows[0]["FirstName"].ToString();
                            objMobStateDets.UserType = Convert.ToInt32(myData.Tables[0].Rows[0]["UserType"].ToString());
                            objMobStateDets.Pincode = myData.Tables[0].Rows[0]["Pincode"].ToString();
                            objMobStateDets.OTP = "";
                            objMobStateDets.FNumber = myData.Tables[0].Rows[0]["FNumber"].ToString();
                            objMobStateDets.MOBILEOTPExpired = Convert.ToInt32(myData.Tables[0].Rows[0]["MOBILEOTPExpired"].ToString());
                            objMobStateDets.StockRDOID = myData.Tables[0].Rows[0]["StockRDOID"].ToString();
                            objMobStateDets.AccessToken = token;

                            if (myData.Tables[0].Rows[0]["OTP"].ToString() != "")
                            {

                                string MobileNo = myData.Tables[0].Rows[0]["MobileNo"].ToString();
                                string SmsMessage = myData.Tables[0].Rows[0]["SMSMessage"].ToString();
                                SmsThroughGateWay(MobileNo, SmsMessage, "");
                                if (obj.Type == 1)
                                {
                                    if (myData.Tables[0].Rows[0]["Email"].ToString() != "")
                                    {

                                        string RetailerName = myData.Tables[0].Rows[0]["FirstName"].ToString();
                                        string otp = myData.Tables[0].Rows[0]["OTP"].ToString();
                                        string Email = myData.Tables[0].Rows[0]["Email"].ToString();

                                    }
                                    
                                }
                            

                                if (obj.Type == 5)
                                {
                                    if (myData.Tables[0].Rows[0]["Email"].ToString() != "")
                                    {
                                        string RetailerName = myData.Tables[0].Rows[0]["FirstName"].ToString();
                                        string otp = myData.Tables[0].Rows[0]["OTP"].ToString();
                                        string Email = myData.Tables[0].Rows[0]["Email"].ToString();
                                    }
                                }
                            }

                        }
                        else if(myData.Tables[0].Rows[0]["Res"].ToString() == "UPDATEPASSWORD")
                        {
                            objMobStateDets.Msg = myData.Tables[0].Rows[0]["MSG"].ToString();
                            objMobStateDets.Res = myData.Tables[0].Rows[0]["Res"].ToString();
                            objMobStateDets.Id = Convert.ToInt32(myData.Tables[0].Rows[0]["Id"].ToString());
                            objMobStateDets.UserNo = myData.Tables[0].Rows[0]["UserNo"].ToString();
                            objMobStateDets.FirstName = myData.Tables[0].Rows[0]["FirstName"].ToString();
                            objMobStateDets.LastName = myData.Tables[0].Rows[0]["LastName"].ToString();
                            objMobStateDets.ContentText = myData.Tables[0].Rows[0]["ContentText"].ToString();
                            objMobStateDets.isFirstName = myData.Tables[0].Rows[0]["isFirstName"].ToString();
                            objMobStateDets.isLastName = myData.Tables[0].Rows[0]["isLastName"].ToString();
                            objMobStateDets.ContentTextMsg = myData.Tables[0].Rows[0]["ContentTextMsg"].ToString();
                            objMobStateDets.FirstNameMsg = myData.Tables[0].Rows[0]["FirstNameMsg"].ToString();
                            objMobStateDets.LastNameMsg = myData.Tables[0].Rows[0]["LastNameMsg"].ToString();
                            objMobStateDets.isConsecutiveNumber = myData.Tables[0].Rows[0]["isConsecutiveNumber"].ToString();
                            objMobStateDets.ConsecutiveMsg = myData.Tables[0].Rows[0]["ConsecutiveMsg"].ToString();
                        }
                        else
                        {
                            objMobStateDets.Msg = myData.Tables[0].Rows[0]["MSG"].ToString();
                            
                            objMobStateDets.Res = myData.Tables[0].Rows[0]["Res"].ToString();
                            objMobStateDets.OTP = myData.Tables[0].Rows[0]["OTP"].ToString();
                        }

                    }
                    else
                    {
                        objMobStateDets.Res = "FAILED";
                        objMobStateDets.Msg = "No Data Found";
                    }
                }
                else
                {
                    objMobStateDets.Res = "FAILED";
                    objMobStateDets.Msg = "No Data Found";
                }

            }
            catch (Exception ex)
            {
                objMobStateDets.Res = "FAILED";
                objMobStateDets.Msg = "Error occured" + ex.Message;
            }

            return objMobStateDets;
        }

        public void SmsThroughGateWay(string Mobiles, string Message, string TemplateId)
        {
            try
            {
                if (Message == null)
                {
                    throw new ArgumentNullException("Message");
                }
                string data;
                string BaseUrl = System.Configuration.ConfigurationManager.AppSettings["SmsGatewayURL"] + "/bulksms/bulksms";
                data = "username=<SMS_GATEWAY_USERNAME>&password=<SMS_GATEWAY_PASSWORD>&type=0&dlr=1&destination=" + Mobiles + "&message=" + Uri.EscapeDataString(Message) + "&source=SENDID&tempid=" + TemplateId;

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(BaseUrl);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                using (var writer = new System.IO.StreamWriter(req.GetRequestStream()))
                    writer.Write(data);
                HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                System.IO.StreamReader sr = new System.IO.StreamReader(resp.GetResponseStream());
                sr.ReadToEnd();

                sr.Close();
                resp.Close();

            }
            catch { }

        }

        [HttpPost]
        [Route("MobCustLoginchangepassword")]
        [AccessTokenAuthorization(true)]
        public MobCustLoginResult MobCustLoginchangepassword(MobCustLoginIn obj)
        {
            MobCustLoginResult objMobStateDets = new MobCustLoginResult();
            try
            {
                DataSet myData = SSDal.SSDal.Instance.CommonService.MobCustLogin(this.GetEnvironment, obj,null);
                if (myData.Tables.Count > 0)
                {
                    if (myData.Tables[0].Rows.Count > 0)
                    {
                        if (myData.Tables[0].Rows[0]["Res"].ToString() == "SUCCESS")
                        {
                            objMobStateDets.Res = myData.Tables[0].Rows[0]["Res"].ToString();
                            objMobStateDets.Msg = myData.Tables[0].Rows[0]["Msg"].ToString();
                            objMobStateDets.Id = Convert.ToInt32(myData.Tables[0].Rows[0]["Id"].ToString());
                            objMobStateDets.UserNo = myData.Tables[0].Rows[0]["UserNo"].ToString();
                            objMobStateDets.FirstName = myData.Tables[0].Rows[0]["FirstName"].ToString();
                            objMobStateDets.UserType = Convert.ToInt32(myData.Tables[0].Rows[0]["UserType"].ToString());
                            objMobStateDets.cc = Convert.ToDouble(myData.Tables[0].Rows[0]["cc"].ToString());
                            objMobStateDets.Pincode = myData.Tables[0].Rows[0]["Pincode"].ToString();
                            objMobStateDets.FNumber = myData.Tables[0].Rows[0]["FNumber"].ToString();
                            objMobStateDets.OTP = "";
                        }
                    }
                    else
                    {
                        objMobStateDets.Res = "FAILED";
                        objMobStateDets.Msg = "No Data Found";
                    }
                }
                else
                {
                    objMobStateDets.Res = "FAILED";
                    objMobStateDets.Msg = "No Data Found";
                }
            }
            catch (Exception ex)
            {
                objMobStateDets.Res = "FAILED";
                objMobStateDets.Msg = "Error occured" + ex.Message;
            }
            return objMobStateDets;
        }

        [HttpPost]
        [Route("MobLaunchData")]
        [AccessTokenAuthorization(true)]
        public MobLaunchDataOP MobLaunchData(MobLaunchDataIn obj)
        {
            MobLaunchDataOP objMobStateDets = new MobLaunchDataOP();

            try
            {
                if (obj.Action == "All")
                {
                    DataSet myData = SSDal.SSDal.Instance.CommonService.MobLaunchData(this.GetEnvironment, obj);
                    if (myData.Tables.Count > 0)
                    {
                        if (myData.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[0].Rows)
                            {
                                AllProductoutput objAreaOut = new AllProductoutput();
                                objAreaOut.ProductId = dr["ProductId"].ToString();
                                objAreaOut.TradeMarks = dr["TradeMarks"].ToString();
                                objAreaOut.DisplayName = dr["DisplayName"].ToString();
                                objAreaOut.MRP = dr["MRP"].ToString();
                                objAreaOut.ImgUrl = productImagesUrl + dr["ImgUrl"].ToString();
                                objAreaOut.MasterSKU = dr["MasterSKU"].ToString();
                                objAreaOut.CaseCreditsPerUnit = dr["CaseCreditsPerUnit"].ToString();
                                objAreaOut.Rating = dr["Rating"].ToString();
                                objAreaOut.IsFav = dr["IsFav"].ToString();
                                objAreaOut.availQty = dr["availQty"].ToString();
                                objAreaOut.IsStockAvail = dr["IsStockAvail"].ToString();
                                objAreaOut.StockMsg = dr["StockMsg"].ToString();
                                objAreaOut.CategoryId = dr["CategoryId"].ToString();
                                objAreaOut.SubCatId = dr["SubCatId"].ToString();
                               
                                objMobStateDets.NewArrivalproducts.Add(objAreaOut);
                            }
                        }
                        if (myData.Tables[1].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[1].Rows)
                            {
                                BannerImages objAreaOut = new BannerImages();
                                objAreaOut.BannerImage = bannerImagesUrl + dr["BannerImage"].ToString();
                                objMobStateDets.Bannerobj.Add(objAreaOut);
                            }
                        }
                        if (myData.Tables[2].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[2].Rows)
                            {
                                SSDal.Category objAreaOut = new SSDal.Category();
                                objAreaOut.CategoryId = Convert.ToInt32(dr["CategoryId"].ToString());
                                objAreaOut.CategoryName = dr["Name"].ToString();
                                objMobStateDets.Categoryobj.Add(objAreaOut);
                            }
                        }
                        if (myData.Tables[3].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[3].Rows)
                            {
                                MoblanchdataMobFavorites objAreaOut = new MoblanchdataMobFavorites();

                                objAreaOut.ProductId = dr["ProductId"].ToString();
                                objAreaOut.TradeMarks = dr["TradeMarks"].ToString();
                                objAreaOut.DisplayName = dr["DisplayName"].ToString();
                                objAreaOut.MRP = dr["MRP"].ToString();
                                objAreaOut.ImgUrl = productImagesUrl + dr["ImgUrl"].ToString();
                                objAreaOut.MasterSKU = dr["MasterSKU"].ToString();
                                objAreaOut.CaseCreditsPerUnit = dr["CaseCreditsPerUnit"].ToString();
                                objAreaOut.Rating = dr["Rating"].ToString();
                                objAreaOut.IsFav = dr["IsFav"].ToString();
                                objAreaOut.AvailQty = dr["AvailQty"].ToString();
                                objAreaOut.IsStockAvail = dr["IsStockAvail"].ToString();
                                objAreaOut.StockMsg = dr["StockMsg"].ToString();
                                objAreaOut.CategoryId = dr["CategoryId"].ToString();
                                objAreaOut.SubCatId = dr["SubCatId"].ToString();
                                objMobStateDets.MyFavorites.Add(objAreaOut);
                            }
                        }
                        if (myData.Tables[5].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[5].Rows)
                            {
                                objMobStateDets.Orderstatus = (dr["Orderstatus"].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }


            return objMobStateDets;
        }

        [HttpPost]
        [Route("MobLaunchDataBestseller")]
        [AccessTokenAuthorization(true)]
        public MobLaunchDataBestsellerOP MobLaunchDataBestseller(MobLaunchDataIn obj)
        {
            MobLaunchDataBestsellerOP objMobStateDets = new MobLaunchDataBestsellerOP();

            try
            {
                if (obj.Action == "BestSellerOnly")
                {
                    DataSet myData = SSDal.SSDal.Instance.CommonService.MobLaunchData(this.GetEnvironment, obj);
                    if (myData.Tables.Count > 0)
                    {
                        if (myData.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[0].Rows)
                            {
                                AllProductoutput objAreaOut = new AllProductoutput();
                                objAreaOut.ProductId = dr["ProductId"].ToString();
                                objAreaOut.TradeMarks = dr["TradeMarks"].ToString();
                                objAreaOut.DisplayName = dr["DisplayName"].ToString();
                                objAreaOut.MRP = dr["MRP"].ToString();
                                objAreaOut.ImgUrl = productImagesUrl + dr["ImgUrl"].ToString();
                                objAreaOut.MasterSKU = dr["MasterSKU"].ToString();
                                objAreaOut.CaseCreditsPerUnit = dr["CaseCreditsPerUnit"].ToString();
                                objAreaOut.Rating = dr["Rating"].ToString();
                                objAreaOut.IsFav = dr["IsFav"].ToString();
                                objAreaOut.availQty = dr["availQty"].ToString();
                                objAreaOut.IsStockAvail = dr["IsStockAvail"].ToString();
                                objAreaOut.StockMsg = dr["StockMsg"].ToString();
                                objAreaOut.CategoryId = dr["CategoryId"].ToString();
                                objAreaOut.SubCatId = dr["SubCatId"].ToString();
                                objMobStateDets.MobLaunchDataBestseller.Add(objAreaOut);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }


            return objMobStateDets;
        }

        [Route("MobLaunchDataMyFavorites")]
        [AccessTokenAuthorization(true)]
        public MobLaunchDataMyFavoritesOP MobLaunchDataMyFavorites(MobLaunchDataIn obj)
        {
            MobLaunchDataMyFavoritesOP objMobStateDets = new MobLaunchDataMyFavoritesOP();

            try
            {
                if (obj.Action == "BestSellerOnly")
                {
                    DataSet myData = SSDal.SSDal.Instance.CommonService.MobLaunchData(this.GetEnvironment, obj);
                    if (myData.Tables.Count > 0)
                    {
                        if (myData.Tables[3].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[3].Rows)
                            {
                                AllProductoutput objAreaOut = new AllProductoutput();
                                objAreaOut.ProductId = dr["ProductId"].ToString();
                                objAreaOut.TradeMarks = dr["TradeMarks"].ToString();
                                objAreaOut.DisplayName = dr["DisplayName"].ToString();
                                objAreaOut.MRP = dr["MRP"].ToString();
                                objAreaOut.ImgUrl = productImagesUrl + dr["ImgUrl"].ToString();
                                objAreaOut.MasterSKU = dr["MasterSKU"].ToString();
                                objAreaOut.CaseCreditsPerUnit = dr["CaseCreditsPerUnit"].ToString();
                                objAreaOut.Rating = dr["Rating"].ToString();
                                objAreaOut.IsFav = dr["IsFav"].ToString();
                                objAreaOut.availQty = dr["availQty"].ToString();
                                objAreaOut.IsStockAvail = dr["IsStockAvail"].ToString();
                                objAreaOut.StockMsg = dr["StockMsg"].ToString();
                                objAreaOut.CategoryId = dr["CategoryId"].ToString();
                                objAreaOut.SubCatId = dr["SubCatId"].ToString();
                                objMobStateDets.MobLaunchDataMyFavorites.Add(objAreaOut);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }


            return objMobStateDets;
        }

        [HttpPost]
        [Route("MobLaunchoneData")]
        [AccessTokenAuthorization(true)]
        public MobLaunchoneDataOP MobLaunchoneData(MobLaunchDataIn obj)
        {
            MobLaunchoneDataOP objMobStateDets = new MobLaunchoneDataOP();

            try
            {
                if (obj.Action == "Product")
                {
                    DataSet myData = SSDal.SSDal.Instance.CommonService.MobLaunchData(this.GetEnvironment, obj);
                    if (myData.Tables.Count > 0)
                    {
                        if (myData.Tables[1].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[1].Rows)
                            {
                                ImageUrl objAreaOut = new ImageUrl();

                                objAreaOut.Image = productImagesUrl + dr["ImageUrl"].ToString();

                                objMobStateDets.ImageUrls.Add(objAreaOut);
                            }
                        }
                        if (myData.Tables[2].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[2].Rows)
                            {
                                Relatedproducts objAreaOut = new Relatedproducts();
                                objAreaOut.ProductId = dr["ProductId"].ToString();
                                objAreaOut.TradeMarks = dr["TradeMarks"].ToString();
                                objAreaOut.DisplayName = dr["DisplayName"].ToString();
                                objAreaOut.MRP = dr["MRP"].ToString();
                                objAreaOut.ImgUrl = productImagesUrl + dr["ImgUrl"].ToString();
                                objAreaOut.MasterSKU = dr["MasterSKU"].ToString();
                                objAreaOut.CaseCreditsPerUnit = dr["CaseCreditsPerUnit"].ToString();
                                objAreaOut.Rating = dr["Rating"].ToString();
                                objAreaOut.IsFav = dr["IsFav"].ToString();
                                objAreaOut.availQty = dr["availQty"].ToString();
                                objAreaOut.IsStockAvail = dr["IsStockAvail"].ToString();
                                objAreaOut.StockMsg = dr["StockMsg"].ToString();
                                objMobStateDets.Relatedproductslist.Add(objAreaOut);
                            }
                        }
                        if (myData.Tables[3].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[3].Rows)
                            {
                                Attributes objAreaOut = new Attributes();
                                objAreaOut.AttributeID = dr["AttributeID"].ToString();
                                objAreaOut.AttributeCode = dr["AttributeCode"].ToString();
                                objAreaOut.AttributeName = dr["AttributeName"].ToString();
                                objAreaOut.OptionID = dr["OptionID"].ToString();
                                objAreaOut.OptionCode = dr["OptionCode"].ToString();
                                objAreaOut.OptionValue = dr["OptionValue"].ToString();
                                objAreaOut.ProductId = dr["ProductId"].ToString();
                                objAreaOut.IsSelect = dr["IsSelect"].ToString();
                                objAreaOut.Pcode = dr["Pcode"].ToString();
                                objAreaOut.IsDisable = dr["IsDisable"].ToString();
                                objMobStateDets.Attributes.Add(objAreaOut);
                            }
                        }
                        if (myData.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[0].Rows)
                            {


                                objMobStateDets.ProductName = dr["ProductName"].ToString();
                                objMobStateDets.DisplayName = dr["DisplayName"].ToString();
                                objMobStateDets.ShortDescription = dr["ShortDescription"].ToString();
                                objMobStateDets.LongDescription = dr["LongDescription"].ToString();
                                objMobStateDets.MasterSKU = dr["MasterSKU"].ToString();
                                objMobStateDets.SubCatID = dr["SubCatID"].ToString();
                                objMobStateDets.ProductId = dr["Product.ProductId"].ToString();
                                objMobStateDets.ProductProductName = dr["Product.ProductName"].ToString();
                                objMobStateDets.Code = dr["Product.Code"].ToString();
                                objMobStateDets.CategoryId = dr["Product.CategoryId"].ToString();
                                objMobStateDets.ProductCategoryName = dr["Product.CategoryName"].ToString();
                                objMobStateDets.ProductSubCategoryId = dr["Product.SubCategoryId"].ToString();
                                objMobStateDets.ProductSubCategoryName = dr["Product.SubCategoryName"].ToString();
                                objMobStateDets.MRP = dr["MRP"].ToString();
                                objMobStateDets.ProductImgUrl = productImagesUrl + dr["Product.ImgUrl"].ToString();
                                objMobStateDets.ProductNETContent = dr["Product.NETContent"].ToString();
                                objMobStateDets.CaseCreditsPerUnit = dr["Product.CaseCreditsPerUnit"].ToString();
                                objMobStateDets.ProductIsVegetarian = dr["Product.IsVegetarian"].ToString();
                                objMobStateDets.GSTPer = dr["GSTPer"].ToString();
                                objMobStateDets.SKUId = dr["SKUId"].ToString();
                                objMobStateDets.Rating = dr["Rating"].ToString();
                                objMobStateDets.IsFav = dr["IsFav"].ToString();
                                objMobStateDets.OptionID = dr["OptionID"].ToString();
                                objMobStateDets.AvailQty = dr["AvailQty"].ToString();
                                objMobStateDets.IsStockAvail = dr["IsStockAvail"].ToString();
                                objMobStateDets.StockMsg = dr["StockMsg"].ToString();
                                objMobStateDets.ProductType = dr["ProductType"].ToString();
                                if (dr["InstructionForUse"].ToString() != null)
                                {
                                    objMobStateDets.InstructionForUse = dr["InstructionForUse"].ToString();
                                }
                                else
                                {
                                    objMobStateDets.InstructionForUse = "";
                                }


                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }


            return objMobStateDets;
        }

        [HttpPost]
        [Route("MobCatTag")]
        [AccessTokenAuthorization(true)]
        public MobCatTagProdcuts MobCatTagdata(MobLaunchDataIn obj)
        {
            MobCatTagProdcuts objMobStateDets = new MobCatTagProdcuts();

            try
            {

                DataSet myData = SSDal.SSDal.Instance.CommonService.MobLaunchData(this.GetEnvironment, obj);
                if (myData.Tables.Count > 0)
                {
                    if (myData.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow dr in myData.Tables[0].Rows)
                        {
                            BestsellerProducts objAreaOut = new BestsellerProducts();
                            objAreaOut.ProductId = dr["ProductId"].ToString();
                            objAreaOut.TradeMarks = dr["TradeMarks"].ToString();
                            objAreaOut.DisplayName = dr["DisplayName"].ToString();
                            objAreaOut.MRP = dr["MRP"].ToString();
                            objAreaOut.ImgUrl = productImagesUrl + dr["ImgUrl"].ToString();
                            objAreaOut.MasterSKU = dr["MasterSKU"].ToString();
                            objAreaOut.Rating = dr["Rating"].ToString();
                            objAreaOut.IsFav = dr["IsFav"].ToString();
                            objAreaOut.IsStockAvail = dr["IsStockAvail"].ToString();
                            objAreaOut.StockMsg = dr["StockMsg"].ToString();
                            objAreaOut.AvailQty = dr["AvailQty"].ToString();
                            objAreaOut.CategoryId = dr["CategoryId"].ToString();
                            objAreaOut.SubCatId = dr["SubCatId"].ToString();
                            objAreaOut.CaseCreditsPerUnit = dr["CaseCreditsPerUnit"].ToString();
                            objAreaOut.ProductypeName = dr["ProductypeName"].ToString();
                            objMobStateDets.CatTagProdcuts.Add(objAreaOut);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                BestsellerProducts objAreaOut = new BestsellerProducts();
                objAreaOut.DisplayName = ex.Message;
                objAreaOut.MRP = "";
                objAreaOut.ImgUrl = "";
                objAreaOut.MasterSKU = "";
                objAreaOut.Rating = "";
                objAreaOut.IsFav = "";
                objAreaOut.IsStockAvail = "";
                objAreaOut.StockMsg = "";
                objMobStateDets.CatTagProdcuts.Add(objAreaOut);
            }

            return objMobStateDets;
        }

        [HttpPost]
        [Route("MOBRegInput")]
        [AccessTokenAuthorization(true)]
        public MOBRegoutput MOBRegInput(MOBRegInputIn obj)
        {
            MOBRegoutput objMOBRegoutput = new MOBRegoutput();
            if (obj.Action == "StateCities")
            {
                DataSet myData = SSDal.SSDal.Instance.CommonService.MOBRegInput(this.GetEnvironment, obj);
                if (myData.Tables.Count > 0)
                {
                    if(myData.Tables[0].Rows[0]["Msg"].ToString()== "SUCCESS")
                    {
                        if (myData.Tables[0].Rows.Count > 0)
                        {
                            objMOBRegoutput.Stateid = Convert.ToInt32(myData.Tables[0].Rows[0]["Stateid"].ToString());
                            objMOBRegoutput.StateName = myData.Tables[0].Rows[0]["StateName"].ToString();
                            objMOBRegoutput.PinId = myData.Tables[0].Rows[0]["PinId"].ToString();
                            objMOBRegoutput.StockRDOID = myData.Tables[0].Rows[0]["StockRDOID"].ToString();
                            objMOBRegoutput.EstimatedDelivery = myData.Tables[0].Rows[0]["Est_Delivery"].ToString();
                            objMOBRegoutput.Msg = myData.Tables[0].Rows[0]["Msg"].ToString();
                        }
                        if (myData.Tables[1].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[1].Rows)
                            {
                                MOBRegOfficeCity objAreaOut = new MOBRegOfficeCity();
                                objAreaOut.CityId = Convert.ToInt32(dr["CityId"].ToString());
                                objAreaOut.CityName = dr["CityName"].ToString();
                                objMOBRegoutput.Citydata.Add(objAreaOut);
                            }
                        }
                        if (myData.Tables[2].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[2].Rows)
                            {
                                MOBRegOfficeoutput objAreaOut = new MOBRegOfficeoutput();
                                objAreaOut.OfficeId = Convert.ToInt32(dr["OfficeId"].ToString());
                                objAreaOut.Name = dr["name"].ToString();
                                objMOBRegoutput.MOBRegOfficeoutput.Add(objAreaOut);
                            }
                        }
                    }
                    else
                    {
                        objMOBRegoutput.Stateid = Convert.ToInt32(myData.Tables[0].Rows[0]["Stateid"].ToString());
                        objMOBRegoutput.StateName = myData.Tables[0].Rows[0]["StateName"].ToString();
                        objMOBRegoutput.PinId = myData.Tables[0].Rows[0]["PinId"].ToString();
                        objMOBRegoutput.StockRDOID = myData.Tables[0].Rows[0]["StockRDOID"].ToString();
                        objMOBRegoutput.EstimatedDelivery = myData.Tables[0].Rows[0]["Est_Delivery"].ToString();
                        objMOBRegoutput.Msg = myData.Tables[0].Rows[0]["Msg"].ToString();
                    }
                    
                }
                else
                {
                    objMOBRegoutput.Stateid = 0;
                    objMOBRegoutput.StateName = "";
                    objMOBRegoutput.PinId = "0";
                    objMOBRegoutput.Msg = "Invalid Pincode";
                }
            }
            return objMOBRegoutput;
        }

        [HttpPost]
        [Route("MOBRegAgeAdd")]
        [AccessTokenAuthorization(true)]
        public MOBRegageAddoutput MOBRegAgeAdd(MOBRegInputIn obj)
        {
            MOBRegageAddoutput objMOBRegageAddoutput = new MOBRegageAddoutput();
            if (obj.Action == "AgeAddressPrfs")
            {
                DataSet myData = SSDal.SSDal.Instance.CommonService.MOBRegInput(this.GetEnvironment, obj);
                if (myData.Tables.Count > 0)
                {
                    if (myData.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow dr in myData.Tables[0].Rows)
                        {
                            MOBRegAddoutput objAreaOut = new MOBRegAddoutput();
                            objAreaOut.AddressProofId = dr["AddressProofId"].ToString();
                            objAreaOut.AddressProofName = dr["name"].ToString();
                            objMOBRegageAddoutput.MOBRegAddoutput.Add(objAreaOut);
                        }
                    }
                    if (myData.Tables[1].Rows.Count > 0)
                    {
                        foreach (DataRow dr in myData.Tables[1].Rows)
                        {
                            MOBRegAgeoutput objAreaOut = new MOBRegAgeoutput();
                            objAreaOut.AgeProofId = dr["AddressProofId"].ToString();
                            objAreaOut.AgeProofName = dr["name"].ToString();
                            objMOBRegageAddoutput.MOBRegAgeoutput.Add(objAreaOut);
                        }
                    }
                }
            }
            return objMOBRegageAddoutput;
        }
    }
}
