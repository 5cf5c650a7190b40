/*
 * Parses raw message text into a list of MailParagraph parts. The first part holds the top-level
 * headers and body, and in multipart messages each boundary line starts a new part with its own
 * headers. Header values are split on ';' into a main value and sub-values, and encoded words of
 * the form =?charset?Q|B?text?= are decoded. When a part is complete, LockParagraph turns its body
 * into bytes using its Content-Transfer-Encoding and charset. Boundaries are kept in a list so
 * nested multiparts can be followed.
 */
using System;
using System.Text;
using System.Collections;

namespace PopEngine
{
	/// <summary>
	/// A view of one header: its name, main value and the ';'-separated sub-values. The ArrayList
	/// is the paragraph's own list, so AddSubValue on an instance returned by an indexer changes
	/// the stored header.
	/// </summary>
	public class MPProperty
	{

		private string name;
		private string val;
		private ArrayList SubVals;

		public string Name
		{
			get
			{
				return name;
			}
		}

		public string Value
		{
			get
			{
				return val;
			}
		}

		public int SubItemCount
		{
			get
			{
				return SubVals.Count;
			}
		}

		public string this[int Index]
		{
			get
			{
				return SubVals[Index].ToString();
			}
		}

		internal MPProperty(string Name, string Value, ArrayList SubValues)
		{
			name = Name;
			val = Value;
			SubVals = SubValues;
		}

		internal void AddSubValue(string Value)
		{
			SubVals.Add(ParseSubVal(Value));
		}

		
		/// <summary>
		/// For "name=value", strips the quotes from the value, decodes encoded words in it and puts
		/// quotes back; text without '=' is returned unchanged. Example: charset=utf-8 becomes
		/// charset="utf-8".
		/// </summary>
		private string ParseSubVal(string Value)
		{
			string resVAL = Value;
			int posGleich = Value.IndexOf("=");
			if(posGleich != -1)
			{
				resVAL = Value.Substring(0, posGleich);
				string rest = Value.Substring(posGleich+1).Trim();
				rest = RemoveQuotes(rest);
				rest = PopMail.ParseSubject(rest);
				resVAL += "=\"" + rest + "\"";
			}
			return resVAL;
		
		}

		/// <summary>
		/// Returns the text between the first two double quotes, or the input unchanged when it
		/// holds fewer than two. Example: "x" y gives x.
		/// </summary>
		private string RemoveQuotes(string Value)
		{
			string resVAL = Value;
			if(Value != "")
			{
				int start = Value.IndexOf("\"", 0);
				int end = Value.IndexOf("\"", start + 1);
				if(end > start & start > -1)
				{
					resVAL = Value.Substring(start + 1, end - (start+1));
				}
			}
			return resVAL;
		}
	}

	
	internal enum BoundaryTypes
	{
		Unknown,
		Multipart_Mixed,
		Multipart_Alternative
	}
	/// <summary>
	/// Pairs a boundary's text with its type; anything other than multipart/mixed is recorded as
	/// alternative.
	/// </summary>
	internal class Boundary
	{
		private string text;
		private BoundaryTypes type;

		internal string Text
		{
			get
			{
				return text;
			}
		}

		internal BoundaryTypes Type
		{
			get
			{
				return type;
			}
		}

		internal Boundary(string Text, BoundaryTypes Type)
		{
			text = Text;
			type = Type;
		}
	}


	/// <summary>
	/// One message part. Headers are kept as three parallel lists (names, main values, sub-value
	/// lists) sharing one index, alongside the raw body lines and the bytes decoded from them.
	/// </summary>
	public class MailParagraph
	{
		/// <summary>
		/// Parts of these content types go through decodesimple, which ignores the charset.
		/// </summary>
		static readonly string[] NotDecodableMimeTypes = new string[]{"application/octet-stream"};

		private ArrayList ValueNames;
		private ArrayList Values;
		private ArrayList Additionals;
		private StringBuilder SourceText;
		private byte[] Decoded;
		private bool decodeOK;
		
		public MPProperty this[string Name]
		{
			get
			{
				MPProperty result;
				// Names are stored lowercased by ExtractProperty, so lowering the argument makes
				// lookups case-insensitive. A missing name throws IndexOutOfRangeException, which
				// several callers catch to mean "absent".
				int Index = ValueNames.IndexOf(Name.ToLower());
				if(Index != -1)
					result = new MPProperty(ValueNames[Index].ToString(), Values[Index].ToString(), (ArrayList)Additionals[Index]);
				else
				{
					IndexOutOfRangeException ex = new IndexOutOfRangeException(string.Format("Property {0} not Found", Name));
					throw(ex);
				}
                
				return result;
			}
		}

		public byte[] DecodedData
		{
			get
			{
				return Decoded;
			}
		}

		public string SourceData
		{
			get
			{
				return SourceText.ToString(0, SourceText.Length);
			}
		}

		public int PropertyCount
		{
			get
			{
				return ValueNames.Count;
			}
		}

		public MPProperty this[int Index]
		{
			get
			{
				MPProperty result;
				if(Index != -1 & Index < ValueNames.Count)
				{
					result = new MPProperty(ValueNames[Index].ToString(), Values[Index].ToString(), (ArrayList)Additionals[Index]);
				}
				else
				{
					IndexOutOfRangeException ex = new IndexOutOfRangeException(string.Format("Index {0} out of Range", Index));
					throw(ex);
				}
				return result;
			}
		}

		/// <summary>
		/// Example: "text/plain; charset=utf-8" stores "text/plain" as the value and
		/// "charset=utf-8" as its only sub-value. A repeated name is added again, and name lookup
		/// finds the first one.
		/// </summary>
		internal void AddProperty(string Name, string Value)
		{
			string[] s = Value.Split(';');
			ValueNames.Add(Name);
			Values.Add(s[0].Trim());
			Additionals.Add(new ArrayList());
			for(int i=1;i<s.Length;i++)
				((ArrayList)Additionals[Additionals.Count-1]).Add(s[i].Trim());
		}

		internal MailParagraph()
		{
			ValueNames = new ArrayList();
			Values = new ArrayList();
			Additionals = new ArrayList();
			SourceText = new StringBuilder();
		}

		/// <summary>
		/// Returns the charset sub-value without quotes, or "" when there is no Content-Type or no
		/// charset parameter.
		/// </summary>
		private string FindCharSet()
		{
			string returnValue = "";
			try
			{
				MPProperty prop = this["Content-Type"];
				for(int i=0;i<prop.SubItemCount;i++)
				{
					if(prop[i].ToLower().StartsWith("charset="))
					{
						returnValue = prop[i].Substring("charset=".Length).Trim('"');
						break;
					}
				}
			}
			catch
			{
			}

			return returnValue;
		}

		internal void AppendSourceLine(string Line)
		{
			SourceText.Append(Line + "\r\n");
		}

		/// <summary>
		/// Chooses the decoder. Listed types use decodesimple; all others, including parts with no
		/// Content-Type, use decode with the part's charset. A missing Content-Transfer-Encoding
		/// lands in the catch with "any", which matches neither named case, so the text is simply
		/// encoded with the charset.
		/// </summary>
		internal void LockParagraph()
		{
			if(!decodeOK)
			{
				int i = -1;
				try
				{
					i = Array.IndexOf(NotDecodableMimeTypes, this["content-type"].Value.ToLower(), 0);
				}
				catch
				{
				}
				if(i == -1)
				{
					try
					{
						string encoding = this["content-transfer-encoding"].Value;
						Decoded = decode(encoding, SourceText.ToString(0, SourceText.Length), this.FindCharSet());
						decodeOK = true;
					}
					catch
					{
						string encoding = "any";
						Decoded = decode(encoding, SourceText.ToString(0, SourceText.Length), this.FindCharSet());
						decodeOK = true;
					}
				}
				else
				{
					string encoding = this["content-transfer-encoding"].Value;
					Decoded = decodesimple(encoding, SourceText.ToString());
				}
			}
		}


		private static byte[] decodesimple(string encoding, string Text)
		{
			byte[] returnValue = null;
			if(encoding.ToLower() == "quoted-printable")
			{
				returnValue = QuotedPrintable.Decode(Text, Encoding.Default);
			}
			else if(encoding.ToLower() == "base64")
			{
				returnValue = Convert.FromBase64String(Text);
			}
			else
			{
				returnValue = Encoding.Default.GetBytes(Text);
			}
			return returnValue;
		}

		/// <summary>
		/// GetEncoding throws for an empty or unknown charset, and Encoding.Default is used
		/// instead. Quoted-printable runs two QuotedPrintable.Decode overloads in sequence. Base64
		/// bytes, when a charset is given, are read as that charset and re-encoded with
		/// Encoding.Default.
		/// </summary>
		private static byte[] decode(string encoding, string Text, string CharSet)
		{
			byte[] returnValue = null;

			Encoding enc;
			try
			{
				enc = Encoding.GetEncoding(CharSet);
			}
			catch
			{
				enc = Encoding.Default;
			}
			
			if(encoding.ToLower() == "quoted-printable")
			{
				returnValue = QuotedPrintable.Decode(QuotedPrintable.Decode(Text), enc);
			}
			else if(encoding.ToLower() == "base64")
			{
				returnValue = Convert.FromBase64String(Text);
				if(CharSet != "")
					returnValue = Encoding.Default.GetBytes(enc.GetString(returnValue));
			}
			else
			{
				returnValue = enc.GetBytes(Text);
			}
			return returnValue;
		}
	}


	public class PopMail
	{
		private string[] src;
		private string source;
		private MailParagraph head;
		private ArrayList Headers;

		public int ParagraphCount
		{
			get
			{
				return Headers.Count;
			}
		}

		private ArrayList boundaries;
		private bool mpmessage;

		public MailParagraph this[int Index]
		{
			get
			{
				return (MailParagraph)Headers[Index];
			}
		}

		public string Source
		{
			get
			{
				return source;
			}
		}

		private void AddHead()
		{
			head = new MailParagraph();
			Headers.Add(head);
		}

		/// <summary>
		/// Returns the index just before the next non-empty line, so that the caller's i++ lands on
		/// it; returns -1 when none follows.
		/// </summary>
		private int GetNextNotEmptyLine(int CurrentID)
		{
			int result = -1;
			for(int i=CurrentID + 1;i < src.Length;i++)
			{
				if(src[i] != "")
				{
					result = i - 1;
					break;
				}
			}
			return result;
		}

		public PopMail(string SourceCode)
		{
			boundaries = new ArrayList();
			source = SourceCode;
			SourceCode = SourceCode.Replace("\r", "");
			src = SourceCode.Split('\n');
			ParseMail();
		}

		/// <summary>
		/// Walks the lines in two modes. In header mode, lines starting with whitespace continue
		/// the previous header, and the first empty line switches to body mode after picking up any
		/// boundary from Content-Type. In body mode, "--boundary" locks the part and starts a new
		/// one in header mode, and "--boundary--" closes a part. The last two lines are never
		/// visited; for a server reply these are "." and an empty string.
		/// </summary>
		private void ParseMail()
		{
			bool Attributes = true;
			Headers = new ArrayList();
			AddHead();
			for(int i=0;i<src.Length-2;i++)
			{
				if(!Attributes)
				{
					
					if(GetBoundary(src[i].ToLower()) == -1 | !mpmessage)
					{
						head.AppendSourceLine(src[i]);
					}
					else
					{
						if(src[i].ToLower() == "--" + ((Boundary)boundaries[GetBoundary(src[i].ToLower())]).Text.ToLower())
						{
							head.LockParagraph();
							AddHead();
							i = GetNextNotEmptyLine(i);
							Attributes = true;
						}
						else if(src[i].ToLower() == "--" + ((Boundary)boundaries[GetBoundary(src[i].ToLower())]).Text.ToLower() + "--")
						{
							// A closing multipart/mixed boundary ends the loop, and the part is
							// locked after it. Otherwise the part is locked here and the boundary
							// dropped, so that an outer boundary can match again.
							if(((Boundary)boundaries[GetBoundary(src[i].ToLower())]).Type == BoundaryTypes.Multipart_Mixed)
				
								break;
							head.LockParagraph();
							boundaries.RemoveAt(GetBoundary(src[i].ToLower()));
							i = GetNextNotEmptyLine(i);
						}
					}
				}
				else
				{
					if(src[i] != "")
					{
						if(!char.IsWhiteSpace(src[i][0]))
						{
							string[] prop = ExtractProperty(src[i]);
							head.AddProperty(prop[0], ParseSubject(prop[1]));
						}
						else
						{
							try
							{
								// Continuation lines become sub-values of the most recent header.
								// With no header yet the index is -1, the indexer throws, and the
								// line is ignored.
								head[head.PropertyCount - 1].AddSubValue(src[i].Trim());
							}
							catch
							{
							}

						}
					}
					else
					{
						Attributes = false;
						try
						{
							// A missing content-type throws here, which clears mpmessage.
							if(head["content-type"].Value.ToLower().StartsWith("multipart"))
							{
								mpmessage = true;
								MPProperty p = head["content-type"];
								for(int g=0;g<p.SubItemCount;g++)
								{
									if(p[g].ToLower().StartsWith("boundary"))
									{
										// Accepts a quoted value (text between the first two
										// quotes) or a bare one (text after '='). Both
										// boundary="abc" and boundary=abc give abc.
										int start = p[g].IndexOf("\"", 0);
										int end = p[g].IndexOf("\"", start + 1);
										if(start == -1)
										{
											start = p[g].IndexOf("=", 0);
											end = p[g].Length;
										}
										// The comparison is case-sensitive, and any other
										// multipart value counts as alternative.
										BoundaryTypes b = ((p.Value == "multipart/mixed")?BoundaryTypes.Multipart_Mixed:BoundaryTypes.Multipart_Alternative);
										boundaries.Add(new Boundary(p[g].Substring(start + 1, end - (start+1)), b));
										break;
									}
								}
							}
						}
						catch
						{
							mpmessage = false;
						}

					}
				}
			}

			head.LockParagraph();
			
		}

		/// <summary>
		/// Returns the first boundary whose "--" form begins the lowercased line, or -1. Because
		/// this is a prefix test, "--abc--" also matches, and ParseMail tells the two forms apart
		/// by exact comparison.
		/// </summary>
		private int GetBoundary(string PotentialBoundary)
		{
			int result = -1;

			for(int i=0;i<boundaries.Count;i++)
			{
				string txt = ((Boundary)boundaries[i]).Text.ToLower();
				if(PotentialBoundary.StartsWith("--" + txt))
				{
					result = i;
					break;
				}
			}

			return result;
		}

		//Internal because of MPProperty
		internal static string ParseSubject(string Subject)
		{
			// Finds each "=?", uses GetEnd to locate the end of the word, replaces that word in
			// result with its decoded text and resumes after it. Example: "=?iso-8859-1?Q?a_b?= x"
			// finds the space at 20, so the end is 18, the word covers 0..19, and the result is "a
			// b x".
			string result = Subject;
			int Lastposition = -1;
			if(Subject != "")
			{
				do
				{
					Lastposition = Subject.IndexOf("=?", Lastposition + 1);
					if(Lastposition != -1)
					{
						int end = GetEnd(Subject, Lastposition + 1);
						
						string SubS = Subject.Substring(Lastposition, end + 2 - Lastposition);
						result = result.Replace(SubS, TranslateString(SubS));
						Lastposition = end + 2;
					}
				}
				while(Lastposition != -1 & Lastposition < Subject.Length);
				
			}
			return result;
		}

		/// <summary>
		/// Returns the index of the '?' before "?=": the first whitespace after Index minus 2, or,
		/// for a word that runs to the end of the string, Length-2 if it ends with "?=" and
		/// Length-3 otherwise.
		/// </summary>
		private static int GetEnd(string Subject, int Index)
		{
			int result = -1;

			for(int i=Index;i<Subject.Length;i++)
			{
				if(char.IsWhiteSpace(Subject, i))
				{
					result = i;
					break;
				}
			}

			if(result != -1)
				result -= 2;
			else
				result = Subject.Length - (Subject.EndsWith("?=") ? 2 : 3);

			return result;
		}

		/// <summary>
		/// Drops "=?" and the last character, then splits on '?' into charset, flag and text. Q
		/// text is decoded with the charset and read back with Encoding.Default, with '_' turned
		/// into spaces. B text is base64 read with the charset. Any other flag returns the raw
		/// text, and unknown charsets fall back to Encoding.Default.
		/// </summary>
		private static string TranslateString(string Subject)
		{
			string returnValue = Subject;
			if(Subject.StartsWith("=?"))
			{
				string[] Values = Subject.Substring(2, Subject.Length-3).Split('?');
				switch(Values[1].ToLower())
				{
					case "q":
						Encoding enc;
						try
						{
							enc = Encoding.GetEncoding(Values[0]);
						}
						catch
						{
							enc = Encoding.Default;
						}
						returnValue = Encoding.Default.GetString(QuotedPrintable.Decode(Values[2], enc));
						returnValue = returnValue.Replace("_", " ");
						break;
					case "b":
						Encoding enc2;
						try
						{
							enc2 = Encoding.GetEncoding(Values[0]);
						}
						catch
						{
							enc2 = Encoding.Default;
						}
						returnValue = enc2.GetString(Convert.FromBase64String(Values[2]));

						break;
					default:
						returnValue = Values[2];
						break;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Splits at the first ':' into a trimmed, lowercased name and a trimmed value. A line
		/// without ':' becomes a name in its original case with an empty value.
		/// </summary>
		private string[] ExtractProperty(string PropertyString)
		{
			string[] returnValue = new string[2];
			int i = PropertyString.IndexOf(":", 0);
			if(i != -1)
			{
				returnValue[0] = PropertyString.Substring(0, i).Trim().ToLower();
				returnValue[1] = PropertyString.Substring(i+1).Trim();
			}
			else
			{
				returnValue[0] = PropertyString;
				returnValue[1] = "";
			}
			return returnValue;
		}
	}
}
