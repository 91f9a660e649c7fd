/*
 * Carries an SQL statement together with parameter name, value and type arrays. Callers pass these
 * in the constructor or set them from comma-separated strings. Because this is a struct, a setter
 * called on a copy changes only that copy's fields. A default instance has all three arrays null.
 */
using System;
namespace CyriRo
{
    /// <summary>
    /// SQL参数（结构化）
    /// </summary>
    public struct SqlPar
    {
        private string soutsql;
        /// <summary>
        /// 输出SQL
        /// </summary>
        public string OutSql
        {
            get
            {
                // Each ~ becomes @ on read, so "id=~id" reads as "id=@id"; null or empty text
                // reads as an empty string.
                if (!string.IsNullOrEmpty(soutsql))
                {
                    return soutsql.Replace('~', '@');
                }
                else
                { return ""; }
            }
            set { soutsql = value; }
        }
        private object[] sparname;
        private object[] spartype;
        private object[] sparvalue;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="outsql">SQL语句</param>
        /// <param name="parname">参数名称</param>
        /// <param name="parvalue">参数值</param>
        /// <param name="partype">参数类型</param>
        public SqlPar(string outsql, object[] parname, object[] parvalue,object[] partype)
        {
            soutsql = outsql;
            sparname = parname;
            sparvalue = parvalue;
            spartype = partype;
        }

        /// <summary>
        /// 获取参数名称数组
        /// </summary>
        /// <returns></returns>
        public object[] GetParName()
        {
            // Returns the stored array itself, or null if none was set. Nothing here checks that
            // names, values and types have equal lengths.
            if (sparname != null)
                return sparname;
            else
                return null;
        }
        /// <summary>
        /// 获取参数值数组
        /// </summary>
        /// <returns></returns>
        public object[] GetParValue()
        {
            if (sparvalue != null)
            {
                return sparvalue;
            }
            else
                return null;
        }
        public object[] GetParType()
        {
            if (spartype != null)
            {
                return spartype;
            }
            else
                return null;
        }
        /// <summary>
        /// 设置参数名称
        /// </summary>
        /// <param name="parnamestring">单个字符串有逗号分隔</param>
        public void SetParName(string parnamestring)
        {
            if (string.IsNullOrEmpty(parnamestring)) return;
            // The string is split on commas without trimming, so "a, b" gives "a" and " b"; null
            // or empty input keeps the previous names.
            sparname = Conversion(parnamestring.Split(','));
        }
        /// <summary>
        /// 设置参数值名称
        /// </summary>
        /// <param name="parvalueobject">设置参数值，参数类型可能是任意</param>
        public void SetParValue(params object[] parvalueobject)
        {
            // Only an explicit null array is ignored; calling with no arguments stores an empty
            // array.
            if (parvalueobject == null) return;
            sparvalue = parvalueobject;
        }
        /// <summary>
        /// 设置参数类型
        /// </summary>
        /// <param name="partypestring"></param>
        public void SetParType(string partypestring)
        {
            if (string.IsNullOrEmpty(partypestring)) return;
            // Types follow the same comma splitting as names, and null or empty input keeps the
            // previous types.
            spartype = Conversion(partypestring.Split(','));
        }
        /// <summary>
        /// 字符串数组转换为对象数组
        /// </summary>
        /// <param name="al"></param>
        /// <returns></returns>
        private static object[] Conversion(string[] al)
        {
            // Each string becomes one element of the object array, in the same order.
            return Array.ConvertAll<string, object>(al, delegate(string input) { return input; });
        }
    }
}
