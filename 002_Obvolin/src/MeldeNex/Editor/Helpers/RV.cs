/*
 * Validates registration codes written in a 64-character alphabet at six bits per character. CSN
 * strips foreign characters, Decode unpacks each group of four characters into bytes through the
 * BuildDecoder table, and IsValidCode checks an alternating checksum against the final 6-bit
 * value. DecodeAndChecksumAndTimeout does decoding and checksum in one pass and also limits the
 * age of the start ticks.
 */
#region Using directives

using System;
using System.Text.RegularExpressions;

#endregion

namespace MeldeNex.Editor.Helpers {
	/// <summary>
	/// Helper class to generate and check registration codes.
	/// </summary>
	public class RV {
		#region Serial Number Functions

		public const string mc_strSerialAlphabet = "ABCDEFGH$JKLMN@PQRSTUVWXYZabcdefghijk*mn%pqrstuvwxyz?#23456789+&";
		/// <summary>
		/// The factor 1 - ((i &amp; 1) * 2) is +1 at even indices and -1 at odd ones. Starting from
		/// nCoder, the alternating sum covers every element but the last, and its low six bits must
		/// equal that last element. Example: {10, 3, 7} with nCoder 0 gives 10 - 3 = 7, which
		/// matches. An empty array compares nCoder &amp; 0x3F with 0.
		/// </summary>
		public static bool IsValidCode( char[] achRegistrationCode, int nCoder ) {
			int nValidator = nCoder;
			int nCodeSum;
			int i;
			for( i = 0; i < achRegistrationCode.Length - 1; i++ ) {
				nValidator += achRegistrationCode[i] * ( 1 - ( ( i & 1 ) * 2 ) );
			}
			nCodeSum = nValidator & 0x3F;
			return nCodeSum == (int)( ( achRegistrationCode.Length > 0 ) ? achRegistrationCode[achRegistrationCode.Length - 1] : 0 );
		}
		public static bool IsValidCode( string strCode, int nCoder ) {
			char[] achCode = Decode( strCode );
			return IsValidCode( achCode, nCoder );
		}

		/// <summary>
		/// The table is indexed by character code and maps each alphabet character to its position,
		/// 0 to 63. Every other code, including '\0', maps to 0.
		/// </summary>
		public static uint[] BuildDecoder() {
			char cMax = '\0';
			uint nCounter = 0;
			foreach( char c in mc_strSerialAlphabet ) {
				if( c > cMax ) {
					cMax = c;
				}
			}
			uint[] uDecoder = new uint[(int)cMax + 1];
			foreach( uint zeroFiller in uDecoder ) {
				char cFiller = (char)zeroFiller;
				uDecoder[(int)cFiller] = 0;
			}
			foreach( char c in mc_strSerialAlphabet ) {
				uDecoder[(int)c] = nCounter++;
			}
			return uDecoder;
		}
		public static char[] Decode( string strSerial ) {
			strSerial = CSN( strSerial );
			char c1, c2, c3, c4;
			uint[] auDecoder;
			char[] achDecoded;
			uint u;

			// The output length is the bit count rounded up to whole bytes. Five characters give
			// 30 bits, so 3 full bytes plus 1.
			int nLen = ( strSerial.Length * 6 ) / 8;
			nLen = nLen + ( ( ( strSerial.Length * 6 ) % 8 == 0 ) ? 0 : 1 );
			achDecoded = new char[nLen];
			auDecoder = BuildDecoder();
			int i = 0;
			nLen = 0;
			while( i < strSerial.Length && nLen < achDecoded.Length ) {
				c1 = ( i < strSerial.Length ) ? strSerial[i] : '\0'; i++;
				c2 = ( i < strSerial.Length ) ? strSerial[i] : '\0'; i++;
				c3 = ( i < strSerial.Length ) ? strSerial[i] : '\0'; i++;
				c4 = ( i < strSerial.Length ) ? strSerial[i] : '\0'; i++;
				u = ( auDecoder[(int)c1] << 18 ) + ( auDecoder[(int)c2] << 12 ) + ( auDecoder[(int)c3] << 6 ) + ( auDecoder[(int)c4] );

				if( nLen < achDecoded.Length - 1 ) {
					achDecoded[nLen++] = (char)( ( u >> 16 ) & 0xFF );
				} else if( nLen == achDecoded.Length - 1 ) {
					achDecoded[nLen++] = (char)( ( u >> 18 ) & 0x3F );
				}
				if( nLen < achDecoded.Length ) {
					achDecoded[nLen++] = (char)( ( u >> 8 ) & 0xFF );
				}
				if( nLen < achDecoded.Length ) {
					achDecoded[nLen++] = (char)( ( u ) & 0xFF );
				}
			}
			return achDecoded;
		}
		public static string CSN( string str ) {
			str = ( str == null ) ? string.Empty : str;
			Regex re = new Regex( string.Format( "[^{0}]", mc_strSerialAlphabet ), RegexOptions.CultureInvariant );
			return re.Replace( str, "" );
		}
		public static bool DecodeAndChecksumAndTimeout( string strCode, uint[] m_auDecoder, long lStartTicks, long lNowTicks ) {
			bool bRetVal = false;
			char c1, c2, c3, c4;
			uint u;
			int nLen;
			int nIn;
			int nOut;
			int nLowerBytePart = 11;
			int strMemoryLen = ( strCode != null ) ? strCode.Length : 0;
			nLen = ( strMemoryLen * 6 ) / 8;
			nLen += ( ( strMemoryLen * 6 ) % 8 == 0 ) ? 0 : 1;
			nIn = 0;
			nOut = 0;
			lNowTicks = DateTime.Now.Ticks;
			do {
				// Characters beyond the decoder table read as '\0' and are not stripped as CSN
				// would strip them.
				c1 = ( nIn < strMemoryLen && strCode[nIn] < m_auDecoder.Length ) ? strCode[nIn] : '\0'; nIn++;
				c2 = ( nIn < strMemoryLen && strCode[nIn] < m_auDecoder.Length ) ? strCode[nIn] : '\0'; nIn++;
				c3 = ( nIn < strMemoryLen && strCode[nIn] < m_auDecoder.Length ) ? strCode[nIn] : '\0'; nIn++;
				c4 = ( nIn < strMemoryLen && strCode[nIn] < m_auDecoder.Length ) ? strCode[nIn] : '\0'; nIn++;
				u = ( m_auDecoder[(int)c1] << 18 ) + ( m_auDecoder[(int)c2] << 12 ) + ( m_auDecoder[(int)c3] << 6 ) + ( m_auDecoder[(int)c4] );
				if( nOut < nLen - 1 ) {
					nLowerBytePart += (int)( ( u >> 16 ) & 0xFF ) * ( 1 - ( ( nOut & 1 ) * 2 ) );
				} else if( nOut == nLen - 1 || nLen == 0 ) {
					// The code is valid when the sum, seeded with 11, matches the final six bits.
					// The whole days between the start and now, derived from DateTime ticks, must
					// also lie between 0 and 31. With empty input, 11 is compared with 0 and
					// fails.
					bRetVal = ( ( nLowerBytePart & 0x3F ) == ( ( nLen > 0 ) ? (int)( ( u >> 18 ) & 0x3F ) : 0 ) )
						  && ( ( ( lNowTicks - lStartTicks ) / 864000000000L ) <= 31 )
						  && !( ( ( lNowTicks - lStartTicks ) / 864000000000L ) < 0 );
					break;
				}
				nOut++;
				if( nOut < nLen ) {
					nLowerBytePart += (int)( ( u >> 8 ) & 0xFF ) * ( 1 - ( ( nOut & 1 ) * 2 ) );
				}
				nOut++;
				if( nOut < nLen ) {
					nLowerBytePart += (int)( ( u ) & 0xFF ) * ( 1 - ( ( nOut & 1 ) * 2 ) );
				}
				nOut++;
			} while( nIn < strMemoryLen && nOut < nLen );
			return bRetVal;
		}
		private static char[] uc = new char[100];
		#endregion
	}
}
