/*
 * Turns a serial string into bytes and checks them. Each of the 64 alphabet characters stands for
 * six bits: BuildDecoder maps characters to those values, CSN strips anything outside the
 * alphabet, and Decode packs every four characters into three bytes. IsValidCode then compares an
 * alternating-sign checksum with the last decoded value. DecodeAndChecksumAndTimeout does the same
 * decoding and checksum inline, without building the byte array, and also requires a tick stamp to
 * lie 0 to 31 whole days before now.
 */
using System;
using System.Text.RegularExpressions;

namespace MeldeNex.Editor.Helpers
{
	/// <summary>
	/// Decoding and checking of the serial number.
	/// </summary>
	public class RV
	{
		private static char[] uc = new char[100];

		/// <summary>
		/// A character's position is its six-bit value, so the string must hold 64 distinct
		/// characters. CSN also puts it inside a regex character class; it holds no ']', '\\', '^'
		/// or '-', so every character there matches itself.
		/// </summary>
		public const string mc_strSerialAlphabet = "ABCDEFGH$JKLMN@PQRSTUVWXYZabcdefghijk*mn%pqrstuvwxyz?#23456789+&";
		/// <summary>
		/// Check the validity of the data
		/// </summary>
		/// <param name="achRegistrationCode"></param>
		/// <returns></returns>
		public static bool IsValidCode(char[] achRegistrationCode)
		{
            // Works over every element but the last, starting from 11, adding elements at even
            // positions and subtracting those at odd ones. Masking with 63 keeps the low six bits
            // even when the sum is negative. Example: {5, 3, 13} gives 11 + 5 - 3 = 13, which
            // equals the last element, so the result is true. An empty array leaves 11, which is
            // not 0, so the result is false.
            int nChecksum = 11;
			for (int i = 0; i < achRegistrationCode.Length - 1; i++)
			{
                nChecksum += achRegistrationCode[i] * ((i % 2 == 0) ? 1 : -1);
            }
            nChecksum = nChecksum & 63;
            if (achRegistrationCode.Length == 0)
                return nChecksum == 0;
            else
                return nChecksum == achRegistrationCode[achRegistrationCode.Length-1];
		}

		public static bool IsValidCode(string strCode)
		{
            char[] Registration = Decode(strCode);
            return IsValidCode(Registration);
		}

        /// <summary>
        /// Build the decoder for the alphabet.
        /// </summary>
        /// <returns></returns>
        public static uint[] BuildDecoder()
        {
            int ii;
            char ch2;
            uint[] aui; 
            uint ui = 0;
            char maxChar = (char)0;
            string strAlgorithm = mc_strSerialAlphabet;

            // The table only needs to reach the highest code in the alphabet, 'z' (122), so it has
            // 123 slots.
            for (ii = 0; ii < strAlgorithm.Length; ii++)
            {
                ch2 = strAlgorithm[ii];
                if (ch2 > maxChar)
                    maxChar = ch2;
            }
            aui = new uint[maxChar + 1];
            // Every slot starts at 0, so a character outside the alphabet but below 123 decodes to
            // the same value as 'A'.
            for (ii = 0; ii < aui.Length; ii++)
            {
                ch2 = (char)ii;
                aui[ch2] = 0;
            }
            strAlgorithm = mc_strSerialAlphabet;
            for (ii = 0; ii < strAlgorithm.Length; ii++)
            { 
                ch2 = strAlgorithm[ii];
                aui[ch2] = ui;
                ui++;
            }
            return aui;
        }

        /// <summary>
        /// Use the alphabet table to decode the string into the array of characters provided.
        /// </summary>
        /// <param name="strSerial"></param>
        public static char[] Decode(string strSerial)
        {
            strSerial = CSN(strSerial);
            int c, j, i;
            char c0, c1, c2, c3;
            uint ui;
            char[] ac;
            uint[] aui;
            // Each character carries six bits, rounded up to whole bytes: 8 characters give 48
            // bits and 6 bytes, and 5 characters give 30 bits and 4 bytes.
            int cb = strSerial.Length * 6;
            c = cb / 8 + ((cb % 8 == 0) ? 0 : 1);
            ac = new char[c];
            aui = BuildDecoder();

            i = 0;
            j = 0; 
            do
            {
                // Positions past the end read as char 0, which maps to 0, so a short final group
                // is padded with zero bits.
                c0 = (i < strSerial.Length) ? strSerial[i] : (char)0;
                i++;
                c1 = (i < strSerial.Length) ? strSerial[i] : (char)0;
                i++;
                c2 = (i < strSerial.Length) ? strSerial[i] : (char)0;
                i++;
                c3 = (i < strSerial.Length) ? strSerial[i] : (char)0;
                i++;
                ui = (aui[c0] << 18) + (aui[c1] << 12) + (aui[c2] << 6) + aui[c3];
                // When the last slot falls on the first byte of a block, it takes that block's
                // first character's six bits instead of a full byte. With 5 characters, slots 0 to
                // 2 come from the first four characters, and slot 3 holds the fifth character's
                // value, which IsValidCode compares with the checksum.
                if (j < ac.Length - 1) ac[j++] = (char)((ui >> 16) & 255);
                else if (j == ac.Length - 1)
                {
                    ac[j] = (char)((ui >> 18) & 0x3F);
                    j++;
                }
                if (j < ac.Length) ac[j++] = (char)((ui >> 8) & 255);
                if (j < ac.Length) ac[j++] = (char)((ui >> 0) & 255);
            } while ((i < strSerial.Length) && (j < ac.Length));

            return ac;
        }

        /// <summary>
        /// Decodes the license code, tests its checksum and checks its time stamp.
        /// 
        /// * This method is designed to catch people who try to invent their own license
        /// codes, by returning false unless the time stamp contained in them is 
        /// "in-bounds" with the current time. By "in-bounds", we mean, within the last 31
        /// days, and that it isn't in the future.
        /// </summary>
        /// <param name="for_">The supplied license code that's YET to be decoded...</param>
        /// <param name="m_auDecoder">The decoder that does the decoding...</param>
        /// <param name="while_">The time stamp to compare with.</param>
        /// <param name="z">Replaced by the current time.</param>
        /// <returns></returns>
        public static bool DecodeAndChecksumAndTimeout(string for_, uint[] m_auDecoder, long while_, long z)
        {
            bool bValid = false;
            char char0;
            char char1;
            char char2;
            char char3;
            uint uiBlock;
            int nByteIndex;
            int nCharIndex;
            int nBytes;
            int nChecksum = 11;
            // A null or empty code gives zero bytes. The loop still runs once, reaches the
            // last-byte branch through nBytes == 0 and compares 11 with 0, so the result is false.
            int nChars = (for_ == null ? 0 : for_.Length);
            nBytes = nChars * 6;
            nBytes = nBytes / 8 + ((nBytes % 8 == 0) ? 0 : 1);
            nCharIndex = 0;
            nByteIndex = 0;
            // The incoming z is always replaced by the current tick count.
            z = DateTime.Now.Ticks;
            do
            {
                // Characters beyond the decoder table read as char 0 instead of being removed, so
                // they keep their position and decode as 0; Decode, by contrast, strips them
                // through CSN.
                char0 = (nCharIndex < nChars && for_[nCharIndex] < m_auDecoder.Length) ? for_[nCharIndex] : (char)0;
                nCharIndex++;
                char1 = (nCharIndex < nChars && for_[nCharIndex] < m_auDecoder.Length) ? for_[nCharIndex] : (char)0;
                nCharIndex++;
                char2 = (nCharIndex < nChars && for_[nCharIndex] < m_auDecoder.Length) ? for_[nCharIndex] : (char)0;
                nCharIndex++;
                char3 = (nCharIndex < nChars && for_[nCharIndex] < m_auDecoder.Length) ? for_[nCharIndex] : (char)0;
                nCharIndex++;
                uiBlock = (m_auDecoder[char0] << 18) + (m_auDecoder[char1] << 12) + (m_auDecoder[char2] << 6) + m_auDecoder[char3];
                
                // Alter the checksum bits if this is not the last byte...
                if (nByteIndex < nBytes - 1)
                    nChecksum += (int)((uiBlock >> 16) & 255) * ((nByteIndex % 2 == 0)?1:-1);
                
                // This is the last byte to examine. 
                // check the checksum and check that the time lies within the last 31 days
                // and not in the future...
                else if (nByteIndex == nBytes - 1 || nBytes == 0)
                {
                    // 864000000000 ticks make one day, and the division truncates to whole days.
                    // Example: a stamp from 10 days ago gives 10, which lies within 0 to 31, so
                    // only the checksum decides.
                    bValid = ((nChecksum & (int)0x3F) == ((nBytes > 0) ? (uiBlock >> 18 & 63) : 0))
                        && (z - while_) / 864000000000L <= 31L
                        && !((z - while_) / 864000000000L < 0L);
                    break;
                }
                nByteIndex++;

                // Alter the checksum on these remainning parts of the bytes, if they exist...
                if (nByteIndex < nBytes) nChecksum += (int)((uiBlock >> 8) & 255) * ((nByteIndex % 2 == 0) ? 1 : -1);
                nByteIndex++;
                if (nByteIndex < nBytes) nChecksum += (int)((uiBlock >> 0) & 255) * ((nByteIndex % 2 == 0) ? 1 : -1);
                nByteIndex++;
            } while ((nCharIndex < nChars) && (nByteIndex < nBytes));
            // True comes only from the last-byte branch, which is reached only when the byte count
            // is one more than a multiple of three (5 characters give 4 bytes). Otherwise the loop
            // ends with bValid still false.
            return bValid;
        }

        public static string CSN(string str)
        {
            // Removes every character not in the alphabet, so "AB-CD" becomes "ABCD".
            System.Text.RegularExpressions.Regex regex = new Regex(string.Format("[^{0}]", mc_strSerialAlphabet), RegexOptions.CultureInvariant);
            return regex.Replace(str, "");
        }
	}
}
