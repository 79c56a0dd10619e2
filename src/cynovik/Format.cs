using System;
using System.Linq;
using System.Text;

namespace cynovik
{
	//
	// Formats values into strings by replacing "{n}" or "{n:spec}" placeholders in a base string,
	// where n is the single digit index of the argument.  Up to five arguments are supported.
	// Formatting reuses shared static buffers, so it is not thread safe.
	//
	internal class Format_
	{
		// Options controlling how the format works, such as the field separators.
		public class FormatOptions {
			public char decimalSeparator;
			/// <summary>
			/// Inserted as a whole string, so it may be longer than one character.
			/// </summary>
			public string groupSeparator;		// insertion point
			/// <summary>
			/// A groupSize of 0 turns grouping off for 'n'.
			/// </summary>
			public int groupSize;			// e.g. 1,000 000 000 would be a group size of 3
			public char hourMinuteSeparator;
			public char minuteSecondSeparator;
			public char secondMillisecondSeparator;
			public static FormatOptions Default;

			public FormatOptions() {
				decimalSeparator = '.';
				groupSeparator = ",";
				groupSize = 3;
				hourMinuteSeparator = ':';
				minuteSecondSeparator = ':';
				secondMillisecondSeparator = '.';
			}
		}


		// A span of time stored in seconds.
		// Timespans can be represented by just seconds or other combinations of
		// minutes, seconds, and hours. Additionally, a fractional part can be
		// represented in the base values as we're dealing with floating points.  E.g.
		//    40.23s
		//    20m 40.23s
		//    4h  20m 40.23s
		// @note it really doesn't make any sense to supply a negative minutes
		//       but if you say for example -1m 23s, it will be collapsed (as a sum)
		//       to -37s
		public struct Timespan {
			float m_Seconds;

			public Timespan(float seconds) {
				m_Seconds = seconds;
			}

			public float GetSeconds() {
				return(m_Seconds);
			}

			Timespan(int minutes,float seconds) {
				m_Seconds = minutes * 60f + seconds;
			}

			public Timespan(int hours, int minutes, float seconds) {
				// For example 1h 2m 5s gives (60+2)*60+5 = 3725 seconds.
				m_Seconds = ((hours*60f + minutes) * 60 + seconds);
			}

			/// <summary>
			/// Not reduced to whole hours: 5400s gives 1.5, and callers truncate.
			/// </summary>
			public float GetHoursPart()  { return m_Seconds / 3600; }
			/// <summary>
			/// % keeps the sign of the dividend, so negative spans give negative parts. 3725s gives
			/// 62.08 % 60 = 2.08 minutes.
			/// </summary>
			public float GetMinutesPart() { return (m_Seconds / 60) % 60; }
			public float GetSecondsPart() { return m_Seconds % 60; }
			/// <summary>
			/// 12.75s gives 0.75. A negative span gives a fraction in (-1, 0].
			/// </summary>
			public float GetFractionalPart() { return m_Seconds % 1f ;}

			public static bool operator <( Timespan one, Timespan other)  { return one.m_Seconds < other.m_Seconds; }
			public static bool operator >( Timespan one, Timespan other)  { return one.m_Seconds > other.m_Seconds; }
			/// <summary>
			/// Exact float comparison, so spans built by different arithmetic can compare unequal.
			/// </summary>
			public static bool operator ==(Timespan one, Timespan other ) { return one.m_Seconds == other.m_Seconds; }
			public static bool operator !=(Timespan one, Timespan other ) { return one.m_Seconds != other.m_Seconds; }
			public override bool Equals(object obj) {
				if(obj is Timespan) {
					return(this == (Timespan) obj);
				} else {
					return(base.Equals(obj));
				}
			}

			public override int GetHashCode () {
				return (base.GetHashCode());
			}
		}


		// Contains the format of a Timespan object
		public class TimespanFormat{
			public bool leadingZero;
			public MinimumIntervalType minimumInterval;
			public int precision;
			public enum MinimumIntervalType { Hours,Minutes,Seconds };

			public TimespanFormat() {
				leadingZero = true;
				minimumInterval = MinimumIntervalType.Seconds;
				precision = 2;
			}

			/// <summary>
			/// Restores the constructor defaults so one shared instance can be reused between
			/// calls.
			/// </summary>
			public void Init() {
				leadingZero = true;
				minimumInterval = MinimumIntervalType.Seconds;
				precision = 2;
			}
		}


		//
		// A specifier element gets put between the '{' '}' in a format string specifying details on how
		// the format should be interpreted for that entry
		//
		public struct Specifier {
			/// <summary>
			/// A view into base_ of Length characters from start, with no substring copied.
			/// </summary>
			public string base_;
			public int start;
			public int Length;

			public Specifier(string base__) {
				base_ = base__;
				start = 0;
				Length = 0;
			}

			public Specifier(string base__,int start_,int length_) {
				base_ = base__;
				start = start_;
				Length = length_;
			}

			/// <summary>
			/// The index is relative to start and is not checked against Length.
			/// </summary>
			public char this[int index] {
				get {
					return base_[start + index];
				}
			}

			/// <summary>
			/// Empty means the placeholder had no ':'.
			/// </summary>
			public bool isEmpty() { return base_ == null; }

			// Returns the precision given by the digits after the first specifier character,
			// e.g. "n3" returns 3
			public int  ParsePrecision() {
				if(base_ == null || Length < 1)  { return(0); }

				int prec = 0;
				// Character 0 is the format letter and is skipped. "n12" gives 12, and a
				// one-character specifier gives 0.
				for(int j=1;j<Length;++j) { prec *= 10; prec += (base_[start + j]-'0');	}
				return(prec);
			}
		}


		//
		// Specifies where the format key lives that 'must be to be replaced'
		//
		public struct FormatReplacePosition {
			public int start;
			public int size;
			public  Specifier specifier;
		}

		//
		// Utility function that reads a number specifier e.g. "n3" or "x".
		// The first character sets the format and the following digits the precision.
		// If no format specification is provided nothing is changed.
		//
		// Formats from http://msdn.microsoft.com/en-us/library/dwhawy9k%28v=vs.85%29.aspx
		// not all formats are supported e.g. the "G" format
		//
	    internal static void ParseNumberSpecifier(Specifier specifier, ref char  format,ref int precision) {
			// format and precision keep the caller's defaults when the specifier is empty, and
			// precision also keeps its default when only a format letter is given.
			if(specifier.isEmpty()) { return;	}

			if(specifier.Length > 0)  {
				format = specifier[0];
				if(specifier.Length>1)  { precision = specifier.ParsePrecision();	}
			}
		}

		// Utility function that sprintf's an integer using the desired base.
		// Use base 16 (e.g. ToString('x')) to translate an int in to
		// hexidecimal.
		//
		internal static char[] I32toa(int nValue,ref char[] pBuffer, int startIndex, int nBase,out int length) {
			int tl = startIndex;		// total length,  counter to track number of characters written to buffer
			// length counts the sign and digits but not the trailing '\0', so pBuffer needs
			// length+1 free slots from startIndex.
			length = 0;

			if(nValue < 0) {
				pBuffer[tl++] = '-';		// insert the '-' sign
				nValue = -nValue;		// convert the value to a positive
				length++;
			}

			// nStart marks the first digit, so the reversal leaves the '-' sign in place.
			int nStart = tl;
			do {
				// Digits come out least significant first and are reversed below. The do-while
				// still writes "0" for zero. Digits above 9 are lowercase, so 255 in base 16 gives
				// "ff".
				uint nChar = (uint)(nValue % nBase);
				nValue = (nValue / nBase);
				if(nChar > 9) {
					pBuffer[tl++] = ((char)((nChar + 'a') - 10));
				}  else  {
					pBuffer[tl++] = ((char)(nChar + '0'));
				}

				length++;
			} while(nValue > 0);

			// terminate the string after the last digit and step back to that digit
			pBuffer[tl--] = '\0';

			// switch the last digit with the first in a loop until the indices meet, reversing the string in place
			do {
				char cTemp = pBuffer[tl];
				pBuffer[tl--] = pBuffer[nStart];
				pBuffer[nStart++] = cTemp;
			} while(nStart < tl);

			return(pBuffer); // return the final string
		}  // I32toa

		/// <summary>
		/// Every FormatValue returns this builder itself, so its contents are valid only until the
		/// next FormatValue or FcvtBuf call.
		/// </summary>
		internal static StringBuilder fresult = new StringBuilder(64);
		static StringBuilder result = new StringBuilder(256);
		/// <summary>
		/// Must hold the longest int or timespan text plus the terminator that I32toa writes.
		/// </summary>
		static char[] buffer = new char[64];
		static TimespanFormat format = new TimespanFormat();

		//
		// Strings and Symbols are written as they are
		//
		static StringBuilder FormatValue(FormatOptions options,string value,Specifier specifier) {
			fresult.Length = 0;
			fresult.Append(value);
			return(fresult);
		}
		static StringBuilder FormatValue(FormatOptions options,Symbol value,Specifier specifier) { return(FormatValue(options,value.GetName(),specifier)); }

		//
		// Control how an integer is formatted e.g. decimal, hexidecimal, grouped
		//
		static StringBuilder FormatValue(FormatOptions options, int value,Specifier specifier) {
			char         format_spec = 'd';
			int          precision = 0;
			ParseNumberSpecifier(specifier,ref format_spec,ref precision);

			// determine the base to use; 'x' writes hexidecimal, all other formats base ten
         	int nBase = 10;
         	// Every other specifier character, 'n' included, keeps base ten. A negative value in
         	// hex is '-' plus the magnitude, so -255 with "x" gives "-ff".
         	if(format_spec == 'x') { nBase = 16; }

			int result_length;
         	I32toa(value, ref buffer, 0, nBase, out result_length);
		
			fresult.Length = 0;
			fresult.Append(buffer,0,result_length);

			//
			// do we need to preceed the value with some '0' characters (i.e. handle the precision)
			// we don't need to do it if the value is as long as the format requires
			//
			if(precision > 0) {
				int sl = fresult.Length;	
				// Zeros go after the '-' sign, and only digits count toward the precision, so -5
				// with "d3" gives "-005".
				if(fresult[0] == '-') {
					if(precision > (sl-1)) {
						for(int n=0;n<(precision-(sl-1));++n)  {	fresult = fresult.Insert(1,"0"); }
					}
				} else {
					if(precision > sl) {
						for(int n=0;n<precision-sl;++n) {	fresult = fresult.Insert(0,"0"); }
					}
				}
			}
			
         	if(format_spec=='n' && options.groupSize != 0) {
			    int start = 0;
         		if(fresult[0] =='-') { start ++; }
         		int n=fresult.Length - options.groupSize;
         		// Separators are inserted from the right, so each insertion leaves the positions
         		// still to be used on its left unchanged. Stopping at start keeps a separator from
         		// landing before the first digit or after '-'. 1234567 with "n" gives "1,234,567".
         		while(n > start) {
         			fresult.Insert(n,options.groupSeparator);
         			n -= options.groupSize;
         		}
         	}

			return(fresult);
		}

		// Writes a float with the requested number of digits after the decimal point
		// 
		// @return arguments
		//    Specifier buffer
		//    decIndex  -1 if no decimal place, else contains the offset in argument buffer where the value should be inserted
		static StringBuilder FcvtBuf(float value,int nDigitCountAfterDecimal,out int decIndex) {
			int negative = 0;
			if(value < 0) {
				negative = 1;
				value = -value;
			}

			// output the whole part
           	int decPlaces = (int)(Math.Log10(value) + 1);	// Calcuate number of decimal places (assumes base 10)
			if(decPlaces <= 0) { decPlaces = 1;}
			fresult.Length = decPlaces + negative;
			int wholeValue = (int)value;
			if(negative == 1) { fresult[0]= '-'; }
			for(int n=decPlaces-1+negative;n >= negative;n--) {
				// Work out what each character is in wholeValue
      			int whole = wholeValue % 10;
				fresult[n] = (char)(whole+'0');
				wholeValue /= 10;
			}

			// write the fractional part
			decIndex = -1;
			wholeValue = (int)value;
			float fractionalPart = value - (float)wholeValue;
			if(fractionalPart > float.MinValue) {
				fresult.Append('.');
				float power = 1;
				// decIndex is the position of the '.', after any '-' and the whole digits.
				decIndex = decPlaces + negative;
				int returnedDigit;
				// At most seven fractional digits are produced (power 10 through 10^7) before the
				// length is trimmed below.
				do {
               		power = power * 10;
               		returnedDigit = (int)(fractionalPart * power);
				    fresult.Append((char)(returnedDigit + '0'));
					fractionalPart -= returnedDigit / power;
				} while((fractionalPart > float.MinValue)  && (power < 10000000));
			}

			// The fractional part must have the 0 reinserted in the position
			// that it was dropped if it is the first position
			if(decIndex == 0) {
				fresult.Insert(0,"0");
				decIndex = 1;
			} else if(fresult[0] =='-' && decIndex==1) {
				fresult.Insert(1,"0");
				decIndex = 2;
			}

			// pad with trailing '0' to make total digits requested
			if(fresult.Length > decIndex + nDigitCountAfterDecimal + 1) {
				fresult.Length = decIndex + nDigitCountAfterDecimal + 1;
			} else if(fresult.Length < decIndex + nDigitCountAfterDecimal + 1) {
				int zeroCount = decIndex + nDigitCountAfterDecimal + 1 - fresult.Length;
				for(int  nZero =0 ; nZero < zeroCount; ++nZero) {  fresult.Append('0');	}
			}


			return(fresult);
		}

		//
		// Control how a float value is displayed
		// Floating point values may have an 'f' or 'n' specifier
		//
		// Examples:
		//   {0:f2} -> "1.23" when passed a float valued 1.234f
		//
		static StringBuilder FormatValue(FormatOptions options, float value,Specifier specifier) {
			// Without a specifier floats use 'f' with two digits after the point.
			char         format_spec = 'f';
			int          precision = 2;
			int          decIndex;

			ParseNumberSpecifier(specifier,ref format_spec,ref precision);
			// This buffer is the fresult builder returned by FcvtBuf, and it hides the static char
			// buffer.
			StringBuilder buffer = FcvtBuf(value,precision,out decIndex);
			if(format_spec=='n' && options.groupSize !=0) {
				int start = 0;
         		if(buffer[0] =='-') { start ++; }
         		// Counting back from the decimal point gives separators to the whole part only.
         		// 1234567.5 with "n2" gives "1,234,567.50".
         		int n=decIndex - options.groupSize;
         		while(n > start) {
         			buffer.Insert(n,options.groupSeparator);
         			n -= options.groupSize;
         		}

			}

			return(buffer);
		}

		//
		// Control how a bool is encoded
		//
		static StringBuilder FormatValue(FormatOptions options,bool value,Specifier specifier) { fresult.Length = 0; fresult.Append(value ? "true" : "false"); return(fresult); }


		static StringBuilder FormatValue(FormatOptions options, Timespan value,Specifier specifier) {
			// format is a shared static instance, so it is reset first to keep settings from the
			// previous call from carrying over.
			format.Init();
		    // With no ':' in the placeholder the Init defaults apply: leading zero, seconds and
		    // two fraction digits. Once a specifier is given, leaving out '0' turns leading zeros
		    // off and leaving out the digit gives precision 0.
		    if(specifier.Length==0) { return(FormatValue(options,value,format)); }

			// Specifier grammar: an optional '0' for leading zeros, an optional 'h', 'm' or 's'
			// for the minimum interval, then one precision digit. Anything after that digit is
			// ignored. "{0:0m3}" means leading zeros, minutes and three fraction digits.
			int offset = 0;
			if(specifier[offset] == '0') {
				format.leadingZero = true;
				offset++;
			} else {
				format.leadingZero = false;
			}

			if(offset != specifier.Length) {
				if(specifier[offset]=='h') {
					format.minimumInterval = TimespanFormat.MinimumIntervalType.Hours;
					offset++;
				} else if(specifier[offset]=='m') {
					format.minimumInterval = TimespanFormat.MinimumIntervalType.Minutes;
					offset++;
				} else if(specifier[offset]=='s') {
					format.minimumInterval = TimespanFormat.MinimumIntervalType.Seconds;
					offset++;
				}
			} else {
				format.minimumInterval = TimespanFormat.MinimumIntervalType.Seconds;
			}

			// The precision is a single digit following the interval character
			if(offset != specifier.Length) {
				format.precision = specifier[offset] - '0';  // e.g. result value in 0..9
			} else {
				format.precision = 0;
			}


			return FormatValue(options,value,format);
		}

		// Handle timespan values
		//
		// The minimum interval decides which leading groups are always written:
		//
		// h h:mm:ss
		// m m:ss
		// s s
		//
		// Larger groups are also written whenever they are nonzero, and a precision
		// above zero adds the fractional part of the seconds.
		static StringBuilder FormatValue(FormatOptions options, Timespan value,TimespanFormat format) {
			bool leadingZero = format.leadingZero;
			int outLength;
			// The casts truncate each part toward zero. The fraction is written separately from
			// GetFractionalPart.
			int hours = (int)value.GetHoursPart();
			int mins = (int)value.GetMinutesPart();
			int secs = (int)value.GetSecondsPart();

			int offset = 0;
			int decIndex=-1;
			StringBuilder fractionBuffer = null;
			float fractionalPart;

			// Calculates the fractional part (e.g. .123 5 dp)
			if(format.precision > 0) {
				fractionalPart = value.GetFractionalPart();
				// FcvtBuf writes into fresult and returns it, so fractionBuffer is the same
				// builder this method clears and returns at the end.
				fractionBuffer	= FcvtBuf(fractionalPart,format.precision,out decIndex);
				if(Math.Abs(fractionalPart) > 1) {
					if(++secs > 59) { mins++; secs=0;}
					if(mins > 59) { hours++;mins=0;}
				}
			}


			// Hours are written when the minimum interval asks for them or when they are nonzero.
			// 3725s with "{0:h}" gives "1:02:05".
			if(format.minimumInterval <= TimespanFormat.MinimumIntervalType.Hours || hours != 0) {
				if(leadingZero && hours < 10) { buffer[offset++] = '0'; }
				// The '\0' that I32toa writes lands where the separator goes next, or outside the
				// offset characters that are copied out.
				I32toa(hours,ref buffer,offset,10,out outLength); offset += outLength;
				buffer[offset++] = options.hourMinuteSeparator;
				leadingZero= true;
			}

			if(format.minimumInterval <= TimespanFormat.MinimumIntervalType.Minutes || (hours != 0 || mins != 0)) {
				// Only the first group written may drop its leading zero, because every group sets
				// leadingZero afterwards. 125.5s with "{0:m}" gives "2:05", while the default
				// format gives "02:05.50".
				if((leadingZero ||  hours > 0) && mins < 10)  { buffer[offset++] = '0'; }
				I32toa(mins,ref buffer,offset,10,out outLength); offset += outLength;
				buffer[offset++] = options.minuteSecondSeparator;
				leadingZero = true;
			}

			if(leadingZero && secs < 10) { buffer[offset++] = '0';}
			I32toa(secs,ref buffer,offset,10,out outLength); offset += outLength;
			if(format.precision > 0) {
				buffer[offset++] = options.secondMillisecondSeparator;

				// Fill with the number of requested 0 characters up to the precision (e.g. 3 in the 12.003s)
				for(;decIndex<0;++decIndex) {
					buffer[offset++]='0';
				}

				//
				// Convert the fraction buffer to characters
				//
				for(int o=decIndex+1;o<fractionBuffer.Length;o++) {
					buffer[offset++]=fractionBuffer[o];
				}
			}

			fresult.Length = 0;
			fresult.Append(buffer,0,offset);

			return(fresult);
		}

		// Returns the length of a wide string found in the buffer given a start index.
		// wcslen(masterwordList.string_buffer,i)
		internal static int wcslen(char[] buffer,int startIndex) {
			// Stops at the first '\0' or the end of the array. A startIndex at or past the end
			// gives 0.
			int length = 0;
			while(startIndex < buffer.Length && buffer[startIndex] != '\0') {
				startIndex ++;
				length ++;
			}

			return(length);
		}

		// Parses the base_ string to find the first format specification for the given
		// index.  If it is found the initialization information for that specification
		// is determined and contained in the result
		//
		// @b base_ The string to search
		// @b index The index the base_ must contain to be considered for replacement
		// @return A structure containing information about the offset, length, and
		//         specifier to be supplied for formatting
		// @note the formats searched for are {n} and {n:--} with a single digit n
		static FormatReplacePosition GetReplacePosition(string base_,int index) {
			FormatReplacePosition result = new FormatReplacePosition();
			// Only a single digit is compared, so indexes above 9 can never match.
			char                  search = (char)(index + '0');
			result.start = -1;

			//
			// Search through the string looking for the first occurrence of a format operation that has the
			// supplied 'p' provided
			//
			int  resultStart;
			char newChar;
			do {
				// Each '{' is paired with the next '}'. A candidate needs at least three
				// characters, the index digit right after '{', and then '}' or ':'. Anything else
				// is skipped and the search resumes at the next '{'.
				result.start = base_.IndexOf('{',result.start+1);
				if(result.start == -1) { return(result); }

				int endOfResult = base_.IndexOf('}',result.start+1);
				if(endOfResult == -1) { result.start = -1; return(result);	}
				resultStart = result.start + 2;		// skips the '{<n>
				newChar = base_[resultStart];
				result.size = (endOfResult - result.start)+1;

				// Note: a result is malformed and should not be replaced unless
				// a valid key exists
			} while(result.size < 3 || (base_[result.start+1]!=search || ((newChar!='}') && (newChar!=':'))));

			// without a ':' there is no specifier and the defaults are used
			if(newChar == ':') {
				// The specifier excludes '{', the digit, ':' and '}'. "{1:n3}" has size 6 and
				// specifier "n3" of length 2, and "{1:}" gives length 0.
				result.specifier = new Specifier(base_,resultStart+1,result.size-4);
			} else {
				// A null base_ marks the specifier as empty, so the per-type defaults are used.
				result.specifier = new Specifier(null);
			}

			return(result);
		}


		internal static void Replace(FormatOptions options,ref string base_,int index,int p) {
			// Only the first matching placeholder is replaced. A second occurrence of the same
			// index stays as text.
			FormatReplacePosition frp = GetReplacePosition(base_,index);

			if(frp.start != -1)  {
				// copy the unmodified results up to the current processing point
				StringBuilder replaces = FormatValue(options,p,frp.specifier);
				result.Length = 0;
				result.Append(base_,0,frp.start);
				// replaces is the shared fresult and is copied into result before any further
				// formatting reuses it.
				for(int n=0;n < replaces.Length;++n) { result.Append(replaces[n]); }
				result.Append(base_,frp.start+frp.size,base_.Length-(frp.start+frp.size));

				// return the result buffer after ensuring the remainder of the base_ string is copied to the end
				base_ = result.ToString();
			}
		}

		internal static void Replace(FormatOptions options,ref string base_,int index,float p) {
			FormatReplacePosition frp = GetReplacePosition(base_,index);

			if(frp.start != -1)  {
				// copy the unmodified results up to the current processing point
				StringBuilder replaces = FormatValue(options,p,frp.specifier);
				result.Length = 0;
				result.Append(base_,0,frp.start);
				for(int n=0;n < replaces.Length;++n) { result.Append(replaces[n]); }
				result.Append(base_,frp.start+frp.size,base_.Length-(frp.start+frp.size));

				// return the result buffer after ensuring the remainder of the base_ string is copied to the end
				base_ = result.ToString();
			}
		}

		internal static void Replace(FormatOptions options,ref string base_,int index,string p) {
			FormatReplacePosition frp = GetReplacePosition(base_,index);

			if(frp.start != -1)  {
				// copy the unmodified results up to the current processing point
				StringBuilder replaces = FormatValue(options,p,frp.specifier);
				result.Length = 0;
				result.Append(base_,0,frp.start);
				for(int n=0;n < replaces.Length;++n) { result.Append(replaces[n]); }
				result.Append(base_,frp.start+frp.size,base_.Length-(frp.start+frp.size));

				// return the result buffer after ensuring the remainder of the base_ string is copied to the end
				base_ = result.ToString();
			}
		}

		internal static void Replace(FormatOptions options,ref string base_,int index,bool p) {
			FormatReplacePosition frp = GetReplacePosition(base_,index);

			if(frp.start != -1)  {
				// copy the unmodified results up to the current processing point
				StringBuilder replaces = FormatValue(options,p,frp.specifier);
				result.Length = 0;
				result.Append(base_,0,frp.start);
				for(int n=0;n < replaces.Length;++n) { result.Append(replaces[n]); }
				result.Append(base_,frp.start+frp.size,base_.Length-(frp.start+frp.size));

				// return the result buffer after ensuring the remainder of the base_ string is copied to the end
				base_ = result.ToString();
			}
		}

		internal static void Replace(FormatOptions options,ref string base_,int index,Timespan p) {
			FormatReplacePosition frp = GetReplacePosition(base_,index);

			if(frp.start != -1)  {
				// copy the unmodified results up to the current processing point
				StringBuilder replaces = FormatValue(options,p,frp.specifier);
				result.Length = 0;
				result.Append(base_,0,frp.start);
				for(int n=0;n < replaces.Length;++n) { result.Append(replaces[n]); }
				result.Append(base_,frp.start + frp.size,base_.Length-(frp.start+frp.size));

				// return the result buffer after ensuring the remainder of the base_ string is copied to the end
				base_ = result.ToString();
			}
		}

		internal static void Replace(FormatOptions options,ref string base_,int index,Symbol p) {
			FormatReplacePosition frp = GetReplacePosition(base_,index);

			if(frp.start != -1)  {
				// copy the unmodified results up to the current processing point
				StringBuilder replaces = FormatValue(options,p,frp.specifier);
				result.Length = 0;
				result.Append(base_,0,frp.start);
				for(int n=0;n < replaces.Length;++n) { result.Append(replaces[n]); }
				result.Append(base_,frp.start+frp.size,base_.Length-(frp.start+frp.size));

				// return the result buffer after ensuring the remainder of the base_ string is copied to the end
				base_ = result.ToString();
			}
		}


		// ***************************************************************************
		// Format returns a new string for each call
		// ***************************************************************************
		public static string Format(string base_,int p0) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			return(r);
		}

		public static string Format(string base_,int p0,int p1) {
			string r = base_;
			// Arguments are substituted in index order into the growing string, so text inserted
			// for an earlier argument is searched when later indices are replaced.
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			return(r);
		}

		public static string Format(string base_,int p0,int p1, int p2,int p3) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			Replace(FormatOptions.Default,ref r,2,p2);
			Replace(FormatOptions.Default,ref r,3,p3);
			return(r);
		}

		public static string Format(string base_,int p0,string p1) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			return(r);
		}

		public static string Format(string base_,int p0,int p1,string p2) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			Replace(FormatOptions.Default,ref r,2,p2);
			return(r);
		}

		public static string Format(string base_,float p0) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			return(r);
		}

		public static string Format(string base_,string p0,float p1) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			return(r);
		}

		public static string Format(string base_,string p0,bool p1,bool p2) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			Replace(FormatOptions.Default,ref r,2,p2);
			return(r);
		}

		public static string Format(string base_,bool p0,string p1,bool p2) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			Replace(FormatOptions.Default,ref r,2,p2);
			return(r);
		}

		public static string Format(string base_,string p0,float p1,float p2) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			Replace(FormatOptions.Default,ref r,2,p2);
			return(r);
		}

		public static string Format(string base_,float p0,string p1,float p2) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			Replace(FormatOptions.Default,ref r,2,p2);
			return(r);
		}

		public static string Format(string base_,Timespan p0) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			return(r);
		}

		public static string Format(string base_) { return(base_); }

		public static string Format(string base_,string p0) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			return(r);
		}

		public static string Format(string base_,string p0,string p1) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			return(r);
		}

		public static string Format(string base_,string p0,string p1,string p2) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			Replace(FormatOptions.Default,ref r,2,p2);
			return(r);
		}

		public static string Format(string base_,string p0,string p1,string p2,string p3) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			Replace(FormatOptions.Default,ref r,2,p2);
			Replace(FormatOptions.Default,ref r,3,p3);
			return(r);
		}

		public static string Format(string base_,string p0,string p1,string p2,string p3,string p4) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			Replace(FormatOptions.Default,ref r,2,p2);
			Replace(FormatOptions.Default,ref r,3,p3);
			Replace(FormatOptions.Default,ref r,4,p4);
			return(r);
		}

		public static string Format(string base_,string p0,int p1) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			return(r);
		}

		public static string Format(string base_,string p0,int p1,int p2) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			Replace(FormatOptions.Default,ref r,2,p2);
			return(r);
		}

		public static string Format(string base_,string p0,int p1,int p2,int p3) {
			string r = base_;
			Replace(FormatOptions.Default,ref r,0,p0);
			Replace(FormatOptions.Default,ref r,1,p1);
			Replace(FormatOptions.Default,ref r,2,p2);
			Replace(FormatOptions.Default,ref r,3,p3);
			return(r);
		}

	} // Format

} // namespace im
