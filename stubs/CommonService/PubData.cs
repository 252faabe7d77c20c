// Replaces the maker's shared message types (CommonService.PubData): MsgInfo and the ErrorMsg
// factory with the codes 0, 1001, 1002, 1003, 1004 and 2001, and the tip texts of XmlConfig.
using System;
using System.Collections.Generic;

namespace CommonService.PubData
{
    public class MsgInfo
    {
        public int code;
        public string msg;
    }

    public static class ErrorMsg
    {
        private static MsgInfo Build(int code, string prefix, params string[] texts)
        {
            List<string> parts = new List<string>();
            foreach (string text in texts)
            {
                if (!string.IsNullOrEmpty(text)) parts.Add(text);
            }
            return new MsgInfo { code = code, msg = prefix + string.Join("，", parts) };
        }

        public static MsgInfo E0(string msg)
        {
            return Build(0, "", msg);
        }

        /// <summary>参数缺失</summary>
        public static MsgInfo E1001(string name, string msg = "")
        {
            return Build(1001, "参数缺失：", name, msg);
        }

        /// <summary>操作异常</summary>
        public static MsgInfo E1002(string operation, string msg, Exception ex, string tip = "")
        {
            return Build(1002, "操作异常：", operation, msg, ex == null ? "" : ex.Message, tip);
        }

        /// <summary>参数无效</summary>
        public static MsgInfo E1003(string name, string msg = "")
        {
            return Build(1003, "参数无效：", name, msg);
        }

        /// <summary>请求对象为空</summary>
        public static MsgInfo E1004()
        {
            return Build(1004, "请求参数为空！");
        }

        /// <summary>业务失败</summary>
        public static MsgInfo E2001(string operation, string msg = "", string tip = "")
        {
            return Build(2001, "", operation, msg, tip);
        }
    }
}

namespace CommonService.PubData.XmlConfig
{
    public static class TipsMsg
    {
        private static readonly Dictionary<string, string> tips = new Dictionary<string, string>
        {
            { "20045", "请检查订单号与记账日期后重新提交" }
        };

        public static string GetTipInfo(string code)
        {
            string tip;
            return tips.TryGetValue(code ?? "", out tip) ? tip : "";
        }
    }
}
