/*
 * Turns delivery entries into platform customer-info parameters, one item per entry, each tagged
 * with the same fdbh value.
 */
using CommonService;
using CommonService.PubData;
using CommonService.Utils.Common;
using CommonService.Utils.Db;
using DataProvider;
using OrderService.Datas;
using PlatformService.Data;
using System;
using System.Collections.Generic;

namespace OrderService.Order
{
    public class PlatProc
    {
        /// <summary>
        /// 组平台顾客信息的接口参数
        /// </summary>
        /// <param name="fdbh"></param>
        /// <param name="deliveryList"></param>
        /// <returns>平台顾客信息参数</returns>
        public static List<PlatformOrderData.P_SaveGKXXitem> GetSaveGKXXParam(string fdbh, List<DELIVERYITEM> deliveryList, out string msg)
        {
            List<PlatformOrderData.P_SaveGKXXitem> gkxxItems = null;
            msg = "";
            try
            {
                // The list is created before the loop, so after an exception the caller still gets
                // a non-null list holding the items added before the failure. A null deliveryList
                // gives an empty list, and a non-empty msg is the only sign of failure.
                gkxxItems = new List<PlatformOrderData.P_SaveGKXXitem>();
                foreach (DELIVERYITEM tempDlvyItem in deliveryList)
                {
                    // Maps name to LXR, address to SHDZ, phone to SJDH and shqyId to SHQY.
                    PlatformOrderData.P_SaveGKXXitem gk = new PlatformOrderData.P_SaveGKXXitem
                    {
                        LXR = tempDlvyItem.name, SHDZ = tempDlvyItem.address, SJDH = tempDlvyItem.phone,
                        SHQY = tempDlvyItem.shqyId, FDBH = fdbh
                    };
                    gkxxItems.Add(gk);
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                LogHelper.Error("GetSaveGKXXParam异常！", ex);
            }
            return gkxxItems;
        }
    }
}
