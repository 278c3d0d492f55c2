using System;
using System.Collections.Generic;
using System.Data;

namespace SSDal
{
    public partial class ShoppingCartService
    {
        public DataSet PGTransLogWithEmail(string environment, string mid, string orderNo, string txnId, string bankName, string amount, string cardName, string statusCode, string payMode, string currency, string gatewayName, string p12, string p13, string bankTxnId, string txnDate, string status, string p17, string param18, string param19, string orderNo2, string param21, string param22, string p23, string p24, string respCode, string respMsg, string p27, string checksum, string responseText, string remarks, string billingEmail, string discount, string merAmount) => throw new NotImplementedException();

        public DataSet PGTransLogWallet(string environment, string mid, string orderNo, string txnId, string bankName, string amount, string cardName, string statusCode, string payMode, string currency, string gatewayName, string p12, string p13, string bankTxnId, string txnDate, string status, string p17, string param18, string param19, string orderNo2, string param21, string param22, string p23, string p24, string respCode, string respMsg, string p27, string checksum, string responseText, string remarks, string billingEmail, string discount, string merAmount) => throw new NotImplementedException();

        public DataSet BilldeskTransLog(string environment, string mid, string orderNo, string txnId, string bankName, string amount, string cardName, string statusCode, string payMode, string currency, string gatewayName, string p12, string p13, string bankTxnId, string txnDate, string status, string p17, string param18, string param19, string orderNo2, string param21, string param22, string p23, string p24, string respCode, string respMsg, string p27, string checksum, string responseText, string remarks, string billingEmail, string discount, string merAmount) => throw new NotImplementedException();

        public DataSet BDTransLogMobile(string environment, string mid, string orderNo, string txnId, string bankName, string amount, string cardName, string statusCode, string payMode, string currency, string gatewayName, string p12, string p13, string bankTxnId, string txnDate, string status, string p17, string param18, string param19, string orderNo2, string param21, string param22, string p23, string p24, string respCode, string respMsg, string p27, string checksum, string responseText, string remarks, string billingEmail, string discount, string merAmount) => throw new NotImplementedException();

        public DataSet BDTransLogWallet(string environment, string mid, string orderNo, string txnId, string bankName, string amount, string cardName, string statusCode, string payMode, string currency, string gatewayName, string p12, string p13, string bankTxnId, string txnDate, string status, string p17, string param18, string param19, string orderNo2, string param21, string param22, string p23, string p24, string respCode, string respMsg, string p27, string checksum, string responseText, string remarks, string billingEmail, string discount, string merAmount) => throw new NotImplementedException();

    }

    public partial class StoresService
    {
        public List<PGProcessOrderResult> PGTransLog(string environment, string mid, string orderNo, string txnId, string bankName, string amount, string cardName, string statusCode, string payMode, string currency, string gatewayName, string p12, string p13, string bankTxnId, string txnDate, string status, string p17, string param18, string param19, string orderNo2, string param21, string param22, string p23, string p24, string respCode, string respMsg, string p27, string checksum, string responseText, string remarks, string billingEmail, string discount, string merAmount) => throw new NotImplementedException();
    }
}
