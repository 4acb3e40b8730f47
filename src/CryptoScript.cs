/*
 * XORs data with a fixed key that each overload builds itself, then decodes the resulting bytes
 * back into a string with the chosen encoding, UTF-8 by default. The four public overloads differ
 * only in taking text or raw bytes and in the encoding used for the input text, the key and the
 * output; all of them call Algorithm.
 */
using System.Text;

public static class CryptoScript
{
    public static string Crypt(string text)
    {
        string passwordPart1 = "very";
        string passwordPart2 = "very_";
        string passwordPart3 = "hard";
        string complexity = 60.ToString(System.Globalization.CultureInfo.InvariantCulture);

        // The key is joined from the fixed parts above, and its character count is what Algorithm
        // receives as passwordLength.
        string password = passwordPart1 + passwordPart2 + passwordPart2 + passwordPart1 + complexity + passwordPart3;

        // Null text throws from Encoding.GetBytes before any XOR is done.
        return Algorithm(Encoding.UTF8.GetBytes(text), Encoding.UTF8.GetBytes(password), password.Length, Encoding.UTF8);
    }

    public static string Crypt(byte[] bytes)
    {
        string passwordPart1 = "very";
        string passwordPart2 = "very_";
        string passwordPart3 = "hard";
        string complexity = 60.ToString(System.Globalization.CultureInfo.InvariantCulture);

        string password = passwordPart1 + passwordPart2 + passwordPart2 + passwordPart1 + complexity + passwordPart3;

        return Algorithm(bytes, Encoding.UTF8.GetBytes(password), password.Length, Encoding.UTF8);
    }

    /// <summary>
    /// The output has one byte per input byte, and byte j is XORed with key byte j %
    /// passwordLength; with a 10-byte key, byte 13 uses key byte 3. Empty input yields an empty
    /// string.
    /// </summary>
    private static string Algorithm(byte[] text, byte[] password, int passwordLength, Encoding encoding)
    {
        byte[] crypted = new byte[text.Length];
        // Применение пароля (XOR)
        for (int j = 0; j < text.Length; j++)
        {
            crypted[j] = (byte)(text[j] ^ password[j % passwordLength]);
        }
        return encoding.GetString(crypted, 0, crypted.Length);
    }

    public static string Crypt(string text, Encoding encoding)
    {
        string passwordPart1 = "very";
        string passwordPart2 = "very_";
        string passwordPart3 = "hard";
        string complexity = 60.ToString(System.Globalization.CultureInfo.InvariantCulture);

        string password = passwordPart1 + passwordPart2 + passwordPart2 + passwordPart1 + complexity + passwordPart3;

        return Algorithm(encoding.GetBytes(text), encoding.GetBytes(password), password.Length, encoding);
    }

    public static string Crypt(byte[] bytes, Encoding encoding)
    {
        string passwordPart1 = "very";
        string passwordPart2 = "very_";
        string passwordPart3 = "hard";
        string complexity = 60.ToString(System.Globalization.CultureInfo.InvariantCulture);

        string password = passwordPart1 + passwordPart2 + passwordPart2 + passwordPart1 + complexity + passwordPart3;

        return Algorithm(bytes, encoding.GetBytes(password), password.Length, encoding);
    }
}
