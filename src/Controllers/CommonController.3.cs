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
            MobCustLoginResult objout = new MobCustLoginResult();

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
                                    return objout;
                                }
                            }
                            else
                            {
                                return objout;
                            }

                        }


                        else
                        {
                            return objout;
                        }

                    }
                    else
                    {
                        return objout;
                    }


                }
                DataSet myData = SSDal.SSDal.Instance.CommonService.MobCustLogin(this.GetEnvironment, obj, token.Split(new char[] { '.' })[2]);

                if (myData.Tables.Count > 0)
                {
                    if (myData.Tables[0].Rows.Count > 0)
                    {

                        if (myData.Tables[0].Rows[0]["Res"].ToString() == "SUCCESS" || myData.Tables[0].Rows[0]["Res"].ToString() == "VERSIONUPDATE1")
                        {

                            objout.Res = myData.Tables[0].Rows[0]["Res"].ToString();
                            objout.Msg = myData.Tables[0].Rows[0]["Msg"].ToString();
                            objout.SessionValue = myData.Tables[0].Rows[0]["SessionValue"].ToString();
                            objout.Id = Convert.ToInt32(myData.Tables[0].Rows[0]["Id"].ToString());
                            objout.UserNo = myData.Tables[0].Rows[0]["UserNo"].ToString();
                            objout.FirstName = myData.Tables[0].Rows[0]["FirstName"].ToString();
                            objout.UserType = Convert.ToInt32(myData.Tables[0].Rows[0]["UserType"].ToString());
                            objout.Pincode = myData.Tables[0].Rows[0]["Pincode"].ToString();
                            objout.OTP = "";
                            objout.FNumber = myData.Tables[0].Rows[0]["FNumber"].ToString();
                            objout.MOBILEOTPExpired = Convert.ToInt32(myData.Tables[0].Rows[0]["MOBILEOTPExpired"].ToString());
                            objout.StockRDOID = myData.Tables[0].Rows[0]["StockRDOID"].ToString();
                            objout.AccessToken = token;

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
                            objout.Msg = myData.Tables[0].Rows[0]["MSG"].ToString();
                            objout.Res = myData.Tables[0].Rows[0]["Res"].ToString();
                            objout.Id = Convert.ToInt32(myData.Tables[0].Rows[0]["Id"].ToString());
                            objout.UserNo = myData.Tables[0].Rows[0]["UserNo"].ToString();
                            objout.FirstName = myData.Tables[0].Rows[0]["FirstName"].ToString();
                            objout.LastName = myData.Tables[0].Rows[0]["LastName"].ToString();
                            objout.ContentText = myData.Tables[0].Rows[0]["ContentText"].ToString();
                            objout.isFirstName = myData.Tables[0].Rows[0]["isFirstName"].ToString();
                            objout.isLastName = myData.Tables[0].Rows[0]["isLastName"].ToString();
                            objout.ContentTextMsg = myData.Tables[0].Rows[0]["ContentTextMsg"].ToString();
                            objout.FirstNameMsg = myData.Tables[0].Rows[0]["FirstNameMsg"].ToString();
                            objout.LastNameMsg = myData.Tables[0].Rows[0]["LastNameMsg"].ToString();
                            objout.isConsecutiveNumber = myData.Tables[0].Rows[0]["isConsecutiveNumber"].ToString();
                            objout.ConsecutiveMsg = myData.Tables[0].Rows[0]["ConsecutiveMsg"].ToString();
                        }
                        else
                        {
                            objout.Msg = myData.Tables[0].Rows[0]["MSG"].ToString();
                            
                            objout.Res = myData.Tables[0].Rows[0]["Res"].ToString();
                            objout.OTP = myData.Tables[0].Rows[0]["OTP"].ToString();
                        }

                    }
                    else
                    {
                        objout.Res = "FAILED";
                        objout.Msg = "No Data Found";
                    }
                }
                else
                {
                    objout.Res = "FAILED";
                    objout.Msg = "No Data Found";
                }

            }
            catch (Exception ex)
            {
                objout.Res = "FAILED";
                objout.Msg = "Error occured" + ex.Message;
            }

            return objout;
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
            MobCustLoginResult objout = new MobCustLoginResult();
            try
            {
                DataSet myData = SSDal.SSDal.Instance.CommonService.MobCustLogin(this.GetEnvironment, obj,null);
                if (myData.Tables.Count > 0)
                {
                    if (myData.Tables[0].Rows.Count > 0)
                    {
                        if (myData.Tables[0].Rows[0]["Res"].ToString() == "SUCCESS")
                        {
                            objout.Res = myData.Tables[0].Rows[0]["Res"].ToString();
                            objout.Msg = myData.Tables[0].Rows[0]["Msg"].ToString();
                            objout.Id = Convert.ToInt32(myData.Tables[0].Rows[0]["Id"].ToString());
                            objout.UserNo = myData.Tables[0].Rows[0]["UserNo"].ToString();
                            objout.FirstName = myData.Tables[0].Rows[0]["FirstName"].ToString();
                            objout.UserType = Convert.ToInt32(myData.Tables[0].Rows[0]["UserType"].ToString());
                            objout.cc = Convert.ToDouble(myData.Tables[0].Rows[0]["cc"].ToString());
                            objout.Pincode = myData.Tables[0].Rows[0]["Pincode"].ToString();
                            objout.FNumber = myData.Tables[0].Rows[0]["FNumber"].ToString();
                            objout.OTP = "";
                        }
                    }
                    else
                    {
                        objout.Res = "FAILED";
                        objout.Msg = "No Data Found";
                    }
                }
                else
                {
                    objout.Res = "FAILED";
                    objout.Msg = "No Data Found";
                }
            }
            catch (Exception ex)
            {
                objout.Res = "FAILED";
                objout.Msg = "Error occured" + ex.Message;
            }
            return objout;
        }

        [HttpPost]
        [Route("MobLaunchData")]
        [AccessTokenAuthorization(true)]
        public MobLaunchDataOP MobLaunchData(MobLaunchDataIn obj)
        {
            MobLaunchDataOP objout = new MobLaunchDataOP();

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
                               
                                objout.NewArrivalproducts.Add(objAreaOut);
                            }
                        }
                        if (myData.Tables[1].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[1].Rows)
                            {
                                BannerImages objAreaOut = new BannerImages();
                                objAreaOut.BannerImage = bannerImagesUrl + dr["BannerImage"].ToString();
                                objout.Bannerobj.Add(objAreaOut);
                            }
                        }
                        if (myData.Tables[2].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[2].Rows)
                            {
                                SSDal.Category objAreaOut = new SSDal.Category();
                                objAreaOut.CategoryId = Convert.ToInt32(dr["CategoryId"].ToString());
                                objAreaOut.CategoryName = dr["Name"].ToString();
                                objout.Categoryobj.Add(objAreaOut);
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
                                objout.MyFavorites.Add(objAreaOut);
                            }
                        }
                        if (myData.Tables[5].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[5].Rows)
                            {
                                objout.Orderstatus = (dr["Orderstatus"].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }


            return objout;
        }

        [HttpPost]
        [Route("MobLaunchDataBestseller")]
        [AccessTokenAuthorization(true)]
        public MobLaunchDataBestsellerOP MobLaunchDataBestseller(MobLaunchDataIn obj)
        {
            MobLaunchDataBestsellerOP objout = new MobLaunchDataBestsellerOP();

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
                                objout.MobLaunchDataBestseller.Add(objAreaOut);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }


            return objout;
        }

        [Route("MobLaunchDataMyFavorites")]
        [AccessTokenAuthorization(true)]
        public MobLaunchDataMyFavoritesOP MobLaunchDataMyFavorites(MobLaunchDataIn obj)
        {
            MobLaunchDataMyFavoritesOP objout = new MobLaunchDataMyFavoritesOP();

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
                                objout.MobLaunchDataMyFavorites.Add(objAreaOut);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }


            return objout;
        }

        [HttpPost]
        [Route("MobLaunchoneData")]
        [AccessTokenAuthorization(true)]
        public MobLaunchoneDataOP MobLaunchoneData(MobLaunchDataIn obj)
        {
            MobLaunchoneDataOP objout = new MobLaunchoneDataOP();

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

                                objout.ImageUrls.Add(objAreaOut);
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
                                objout.Relatedproductslist.Add(objAreaOut);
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
                                objout.Attributes.Add(objAreaOut);
                            }
                        }
                        if (myData.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[0].Rows)
                            {


                                objout.ProductName = dr["ProductName"].ToString();
                                objout.DisplayName = dr["DisplayName"].ToString();
                                objout.ShortDescription = dr["ShortDescription"].ToString();
                                objout.LongDescription = dr["LongDescription"].ToString();
                                objout.MasterSKU = dr["MasterSKU"].ToString();
                                objout.SubCatID = dr["SubCatID"].ToString();
                                objout.ProductId = dr["Product.ProductId"].ToString();
                                objout.ProductProductName = dr["Product.ProductName"].ToString();
                                objout.Code = dr["Product.Code"].ToString();
                                objout.CategoryId = dr["Product.CategoryId"].ToString();
                                objout.ProductCategoryName = dr["Product.CategoryName"].ToString();
                                objout.ProductSubCategoryId = dr["Product.SubCategoryId"].ToString();
                                objout.ProductSubCategoryName = dr["Product.SubCategoryName"].ToString();
                                objout.MRP = dr["MRP"].ToString();
                                objout.ProductImgUrl = productImagesUrl + dr["Product.ImgUrl"].ToString();
                                objout.ProductNETContent = dr["Product.NETContent"].ToString();
                                objout.CaseCreditsPerUnit = dr["Product.CaseCreditsPerUnit"].ToString();
                                objout.ProductIsVegetarian = dr["Product.IsVegetarian"].ToString();
                                objout.GSTPer = dr["GSTPer"].ToString();
                                objout.SKUId = dr["SKUId"].ToString();
                                objout.Rating = dr["Rating"].ToString();
                                objout.IsFav = dr["IsFav"].ToString();
                                objout.OptionID = dr["OptionID"].ToString();
                                objout.AvailQty = dr["AvailQty"].ToString();
                                objout.IsStockAvail = dr["IsStockAvail"].ToString();
                                objout.StockMsg = dr["StockMsg"].ToString();
                                objout.ProductType = dr["ProductType"].ToString();
                                if (dr["InstructionForUse"].ToString() != null)
                                {
                                    objout.InstructionForUse = dr["InstructionForUse"].ToString();
                                }
                                else
                                {
                                    objout.InstructionForUse = "";
                                }


                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }


            return objout;
        }

        [HttpPost]
        [Route("MobCatTag")]
        [AccessTokenAuthorization(true)]
        public MobCatTagProdcuts MobCatTagdata(MobLaunchDataIn obj)
        {
            MobCatTagProdcuts objout = new MobCatTagProdcuts();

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
                            objout.CatTagProdcuts.Add(objAreaOut);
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
                objout.CatTagProdcuts.Add(objAreaOut);
            }

            return objout;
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
