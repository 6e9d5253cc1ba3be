/*
 * Two static string checks: one tests for an unsigned decimal number, the other extracts the text
 * inside the first square brackets.
 */
namespace FlangeBox {
    using System.Text.RegularExpressions;

    /// <summary>
    /// 数据验证帮助类
    /// </summary>
    public class DataValidate {
        /// <summary>
        /// 验证是否是数字
        /// </summary>
        public static bool VerificationIsDigital(string value)
        {
            // Accepts digits with at most one fractional part: "12" and "3.5" pass, but "-1",
            // ".5", "3." and "" fail.
            if (Regex.IsMatch(value, @"^\d+(\.\d+)?$")) return true;
            else return false;
        }

        /// <summary>
        /// 将字符串""中第一个[]中的数据取出
        /// </summary>
        public static string GetFirstBrackets(string str)
        {
            // The lazy group stops at the first "]", so "a[x]b[y]" yields "x". An empty "[]" never
            // matches because at least one character is required.
            Regex rg = new Regex(@"\[(.+?)]");
            var match = rg.Matches(str);
            foreach (var item in match)
            {
                // Returns from inside the loop, so only the first match counts. If nothing
                // matches, the method falls through to null.
                return item.ToString().Trim("[]".ToCharArray());
            }
            return null;
        }
    }
}
