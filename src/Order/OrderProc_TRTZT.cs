/*
 * Pushes queued member-points records to an external points interface and records each outcome.
 * BackgroundThreadPostOrderToTRT loads pending rows through QueryPos_DDHL_TRT, which
 * Base64-decodes and inflates each REQSTR value into JSON and deserializes it into a request. Each
 * request then goes to DoPostOrdertoTRT. That method calls PosProc.Func_billsPushMember and writes
 * the request, the response and the error text back through PosDBProc.UpdatePos_DDHL_TRT, with
 * status 1 on success or 0 on failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using CommonService;
using CommonService.PubData;
using CommonService.Utils.Common;
using CommonService.Utils.Db;
using CYInterface_TRTZT.DBProc;
using CYInterface_TRTZT.InnerData;
using CYInterface_TRTZT.Proc;

namespace OrderService.Order
{
    public class OrderProc_TRTZT
    {
        #region 上传至TRT积分接口
        /// <summary>
        /// Returns false for a missing request or payload, a failed push, or an exception. Returns
        /// true once the push succeeds, even if recording the result produced a message.
        /// </summary>
        public static bool DoPostOrdertoTRT(P_Innner_Request reqObj, out MsgInfo msgInfo)
        {
            msgInfo = null;
            string strerr = "";
            object resObj = null;
            try
            {
                if (reqObj == null || reqObj.Data == null)
                {
                    msgInfo = ErrorMsg.E2001("未找到此订单");
                    return false;
                }
                bool rst = PosProc.Func_billsPushMember(reqObj, ref resObj, ref strerr);
                if (!rst)
                {
                    PosDBProc.UpdatePos_DDHL_TRT(reqObj.StoreId, reqObj.Sktno, reqObj.Jlbh, JsonHelper.ToJson(reqObj), JsonHelper.ToJson(resObj), 0, strerr, out msgInfo);
                    return false;
                }
                else
                {
                    PosDBProc.UpdatePos_DDHL_TRT(reqObj.StoreId, reqObj.Sktno, reqObj.Jlbh, JsonHelper.ToJson(reqObj), JsonHelper.ToJson(resObj), 1, strerr, out msgInfo);
                    // A message from recording a successful push is rewritten as an E0 message
                    // with the push error text appended, and the return value stays true.
                    if (msgInfo != null)
                    {
                        msgInfo = ErrorMsg.E0(msgInfo.msg + "   " + strerr);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("积分上传回流TRT异常！" + reqObj.Sktno + "  ," + reqObj.Jlbh, ex);
                return false;
            }
            return true;
        }
       

        //进行 上传数据
        public static bool BackgroundThreadPostOrderToTRT()
        {
            MsgInfo tempMsg = null;
            try
            {
                LogHelper.Info("积分上传TRT接口！");
                List<P_Innner_Request> requests = OrderProc_TRTZT.QueryPos_DDHL_TRT(out tempMsg);
                if (requests == null || requests.Count <= 0)
                {
                    // Returns false only when nothing was queued or the query failed. Failures of
                    // single requests are ignored, and the method still returns true.
                    return false;
                }
                foreach (var request in requests)
                {
                    if (request == null || request.Data == null) { continue; }
                    DoPostOrdertoTRT(request, out tempMsg);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("积分上传TRT异常！", ex);
            }
            return true;
        }

        public static List<P_Innner_Request> QueryPos_DDHL_TRT(out MsgInfo msgInfo)
        {
            msgInfo = null;
            List<P_Innner_Request> requests = null;
            StringBuilder strSql = new StringBuilder();
            object objWhere = new object();
            try
            {
                strSql.Length = 0;
                strSql.Append("select REQSTR from POS_DDHL_TRT");
                // Only rows with STATUS 0 and an FSCS value from 0 to 9 are picked, lowest FSCS
                // first. A row stops being read once its FSCS reaches 10 or its status changes.
                strSql.Append(" where STATUS=0");
                strSql.Append(" AND FSCS>=0 AND FSCS<10");
                strSql.Append(" ORDER BY FSCS");
                objWhere = new { };
                DataTable dtObj = DbHelper.SelectAll(strSql.ToString(), objWhere);
                if (dtObj != null && dtObj.Rows.Count > 0)
                {
                    requests = new List<P_Innner_Request>();
                    for (int i = 0; i < dtObj.Rows.Count; i++)
                    {
                        // A row whose decompressed text is empty is skipped. A row whose payload
                        // cannot be decoded is logged and skipped, so the rows after it are read.
                        try
                        {
                            string reqJson = Decompress(DbUtils.GetString(dtObj.Rows[i]["REQSTR"]));
                            if (string.IsNullOrEmpty(reqJson)) { continue; }
                            P_Innner_Request request = JsonHelper.FromJson<P_Innner_Request>(reqJson);
                            requests.Add(request);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error("积分上传TRT记录解析失败！", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E1002("积分上传TRT表查询失败", "", ex);
                LogHelper.Error("积分上传TRT表查询失败！", ex);
                // Null is returned both for an empty result and for a failed query; only the
                // failure sets msgInfo.
                return requests;
            }
            return requests;
        }

        

        /// <summary>
        /// Expects Base64 text of raw Deflate data, with no gzip or zlib header, whose inflated
        /// bytes are UTF-8. Invalid Base64 or corrupt data throws, and QueryPos_DDHL_TRT catches
        /// that for each row.
        /// </summary>
        public static string Decompress(string compressedString)
        {
            byte[] decompressedBytes;

            var compressedStream = new MemoryStream(Convert.FromBase64String(compressedString));

            using (var decompressorStream = new DeflateStream(compressedStream, CompressionMode.Decompress))
            {
                using (var decompressedStream = new MemoryStream())
                {
                    decompressorStream.CopyTo(decompressedStream);

                    decompressedBytes = decompressedStream.ToArray();
                }
            }

            return Encoding.UTF8.GetString(decompressedBytes);
        }
        #endregion
    }
}
