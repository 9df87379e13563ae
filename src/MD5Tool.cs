/*
 * Hashes a string's UTF-8 bytes with MD5 into a 32-character lowercase hex text.
 */
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// MD5 工具
/// </summary>
public static class MD5Tool
{
    /// <summary>
    /// 32 位小写十六进制 MD5（UTF-8 编码）
    /// </summary>
    public static string GetMD5_32(string input)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
            StringBuilder sb = new StringBuilder(32);
            for (int i = 0; i < hash.Length; i++)
            {
                // "x2" gives each byte two lowercase hex digits, so byte 10 becomes "0a" and 16
                // bytes give 32 characters.
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
