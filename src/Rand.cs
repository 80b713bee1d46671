/*
 * Builds random strings of digits, or of digits and lowercase letters, drawing every character
 * from one shared generator through Pick.
 */
using System;

namespace Talnevia.fun
{
    /// <summary>
    /// 生成随机字符串
    /// </summary>
    public class Rand
    {
        //共用一个随机数生成器，同一毫秒内多次调用也不会因重新播种而重复
        private static readonly Random _Random = new Random();

        /// <summary>
        /// 生成随机数字
        /// </summary>
        /// <param name="Length">数字的位数</param>
        /// <returns></returns>
        public static string Number(int Length)
        {
            return Pick("0123456789", Length);
        }

        /// <summary>
        /// 生成随机数字和小写字母
        /// </summary>
        /// <param name="Length">字符的个数</param>
        /// <returns></returns>
        public static string IntAndChar(int Length)
        {
            return Pick("0123456789abcdefghijklmnopqrstuvwxyz", Length);
        }

        /// <summary>
        /// Each position is drawn uniformly and independently, so Number(4) can give "0070"; a
        /// Length of 0 gives an empty string.
        /// </summary>
        private static string Pick(string Chars, int Length)
        {
            char[] ret = new char[Length];
            // Random is not thread-safe, so callers use the shared instance only under this lock.
            lock (_Random)
            {
                for (int i = 0; i < Length; i++)
                {
                    ret[i] = Chars[_Random.Next(Chars.Length)];
                }
            }
            return new string(ret);
        }
    }
}
