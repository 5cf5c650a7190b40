/*
 * Sends report mail over SMTP with settings read from the XML configuration, sends a single test
 * mail with settings passed in by the caller, and drains a POP mailbox into a report folder.
 * SendEmail builds the message and its file attachments, sets credentials and SSL on the
 * SmtpClient, and calls DropLocalHostNameField before sending. It then retries the send up to the
 * configured number of times, pausing 10 seconds between attempts and watching
 * Utilities.stopWorking. On the receiving side, ConnectToEmailSaveAllAttachments first probes the
 * connection with IsConectionInvalid and then calls ProcessBatchOfMails until it reports no mail
 * left. Each batch splits raw messages into lines, FilterArray pairs part names with base64
 * bodies, and Decode turns encoded names into text. Most failures are written to the dev log and
 * turned into a false result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Net.Mail;
using System.Net.Mime;
using System.Text.RegularExpressions;
using PopEngine;

namespace PeopleCounterFunctions
{
    public partial class EmailWorker
    {
        /// <summary>
        /// Returns true only after one send attempt succeeds. It returns false when a setting is
        /// null, a boolean setting fails to parse, an attachment cannot be loaded, or no attempt
        /// succeeds. A NumberOfAttempts of 0 also gives false, because the loop never runs and
        /// exceptionOccured stays true.
        /// </summary>
        public static bool SendEmail(String to, String subject, String body, string[] attachmentsPaths)
        {
            SmtpClient smtp = null;
            MailMessage mail = null;

            try
            {
                String from = XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/From");
                String smtpString = XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/SMTPServer");
                Boolean authenticationNeeded = true;
                bool isSSL = true;
                try
                {
                    // Convert.ToBoolean accepts only "true" or "false", ignoring case. Any other
                    // text throws, and the method returns false before the message is built.
                    authenticationNeeded = Convert.ToBoolean(XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/Authentication"));
                    isSSL = Convert.ToBoolean(XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/EnableSSL"));
                }
                catch (Exception ex1)
                {
                    Log.UpdateDevLog("Error in Utilities::SendEmail " + ex1.Message);
                    return false;
                }
                String username = XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/Username");
                String password = XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/Password");
                // Only null is rejected here, so empty strings pass, unlike in SendTestEmail. A
                // username and password are required even when authentication is off.
                if (((from == null) || (to == null)) || ((smtpString == null) || (username == null)) || (password == null))
                {
                    return false;
                }
                mail = new MailMessage(from, to, subject, body);

                if (attachmentsPaths != null)
                {
                    int numOfAttach = attachmentsPaths.Length;
                    ContentDisposition cd;
                    for (int i = 0; i < numOfAttach; i++)
                    {
                        // Creating the Attachment opens the file. A bad path throws into the outer
                        // catch, and the finally block still disposes the attachments already
                        // added.
                        Attachment att = new Attachment(attachmentsPaths[i]);
                        cd = att.ContentDisposition;
                        // Copies the file's creation, write and access times into the
                        // Content-Disposition date parameters of the attachment.
                        cd.CreationDate = File.GetCreationTime(attachmentsPaths[i]);
                        cd.ModificationDate = File.GetLastWriteTime(attachmentsPaths[i]);
                        cd.ReadDate = File.GetLastAccessTime(attachmentsPaths[i]);
                        mail.Attachments.Add(att);
                    }
                }
                smtp = new SmtpClient(smtpString);
                if (authenticationNeeded)
                {
                    smtp.Credentials = new NetworkCredential(username, password);

                    if (isSSL)
                    {
                        smtp.EnableSsl = true;
                    }
                    else
                    {
                        smtp.EnableSsl = false;
                    }
                }
                else
                {
                    // Without authentication the process's own Windows credentials are offered to
                    // the server, over SSL when it is enabled.
                    smtp.Credentials = CredentialCache.DefaultNetworkCredentials;
                    smtp.EnableSsl = isSSL;
                }
                // Must run after the client exists and before Send, since it changes a private
                // field of this client instance.
                DropLocalHostNameField(ref smtp);
                // A non-numeric value throws, and the outer catch returns false.
                int maxAttempts = Convert.ToInt32(XmlFunctions.GetXMLParameter("/CounterParameters/Reports/Email/NumberOfAttempts"));
                // Starts true so the first attempt runs. After the loop it holds the outcome of
                // the last attempt made.
                Boolean exceptionOccured = true;
                // Example with 3 attempts where the first two fail: sends happen at about 0 s, 10
                // s and 20 s, and the method returns true. If stopWorking is set, no further
                // attempt starts.
                for (int i = 0; i < maxAttempts && exceptionOccured && !Utilities.stopWorking; i++)
                {
                    exceptionOccured = false;
                    if (i > 0)
                    {
                        // Sleeping in 1-second steps lets a stop request cut the pause short. The
                        // send that follows still runs once.
                        for (int j = 0; j < 10 && !Utilities.stopWorking; j++)
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    try
                    {
                        smtp.Send(mail);
                    }
                    catch (Exception ex)
                    {
                        Log.UpdateDevLog("Error in Utilities::SendEmail 2 " + ex.Message);
                        exceptionOccured = true;
                    }
                }
                if (exceptionOccured)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in Utilities::SendEmail 3 " + ex.Message);
                return false;
            }
            finally
            {
                // Disposing the attachments closes their files (Mono's MailMessage.Dispose leaves
                // them open).
                if (mail != null)
                {
                    mail.Attachments.Dispose();
                    mail.Dispose();
                }
                if (smtp != null)
                    smtp.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Unlike SendEmail, this takes its settings as arguments, rejects empty strings as well as
        /// null, and makes a single attempt. On failure it passes the exception text back through
        /// errorMessage. The empty-argument check returns false without touching errorMessage.
        /// </summary>
        public static bool SendTestEmail(String from, String to, String smtpServer, Boolean auth, Boolean ssl,
                                            String username, String password, ref String errorMessage)
        {
            SmtpClient smtp = null;

            try
            {
                if (String.IsNullOrEmpty(from) || String.IsNullOrEmpty(to) || String.IsNullOrEmpty(smtpServer) ||
                    String.IsNullOrEmpty(username) || String.IsNullOrEmpty(password))
                {
                    return false;
                }
                // The subject and body come from the resource strings TestMessageSubject and
                // TestMessageBody.
                MailMessage mail = new MailMessage(from, to,
                    ResourcesDepository.GetString("TestMessageSubject"), ResourcesDepository.GetString("TestMessageBody"));

                smtp = new SmtpClient(smtpServer);
                if (auth)
                {
                    smtp.Credentials = new NetworkCredential(username, password);

                    if (ssl)
                    {
                        smtp.EnableSsl = true;
                    }
                    else
                    {
                        smtp.EnableSsl = false;
                    }
                }
                else
                {
                    smtp.Credentials = CredentialCache.DefaultNetworkCredentials;
                    smtp.EnableSsl = ssl;
                }

                // Applied here too, so a test mail goes out with the same client settings as a
                // real report.
                DropLocalHostNameField(ref smtp);
                smtp.Send(mail);
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in Utilities::SendTestEmail " + ex.Message);
                errorMessage = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns at once if a probe connection fails. Otherwise it makes sure the report folder
        /// exists and processes mail in batches. Each batch opens its own POP connection.
        /// </summary>
        public static void ConnectToEmailSaveAllAttachments()
        {
            MailboxParameters connectionParameters = MailboxParameters.LoadParameters();

            if (IsConectionInvalid(connectionParameters))
            {
                return;
            }


            Directory.CreateDirectory(connectionParameters.reportFolder);


            // Example with 12 mails, assuming deleted mails are gone on the next connection: batch
            // one lists 12, saves 5 and returns true. Batch two lists 7 and returns true. Batch
            // three lists 2, saves both and returns false, which ends the empty-bodied loop.
            int ProcessNMails = 5;
            while (ProcessBatchOfMails(connectionParameters, ProcessNMails)) ;


            return;
        }




        /// <summary>
        /// Fetches up to numberOfMails mails, saves their base64 attachments into the report folder
        /// and deletes the mails on the server. Returns true while mail is left on the server.
        /// </summary>
        private static bool ProcessBatchOfMails(MailboxParameters connectionParameters, int numberOfMails)
        {
            PopHandler popHandler = null;
            string[] mailList = null;
            string[] attachments = null;
            int count;

            try
            {
                // Port 995 is used for a secure connection and port 110 otherwise.
                popHandler = new PopHandler(connectionParameters.popServer, connectionParameters.secureConnection ? 995 : 110, connectionParameters.username,
                    connectionParameters.password, connectionParameters.secureConnection, connectionParameters.timeout);
                mailList = popHandler.GetList();
                // A null list ends the batching loop in the caller.
                if (mailList == null)
                    return false;

                // Mails are taken by index from 0 up to count - 1, so a mailbox with fewer mails
                // than the batch size is handled in one pass.
                count = Math.Min(numberOfMails, mailList.Length);
                for (int i = 0; i < count; i++)
                {
                    // Removing CR lets the source split on LF alone. FilterArray returns a flat
                    // array of alternating name and base64 data.
                    attachments = FilterArray(popHandler.GetMail(i).Source.Replace("\r", "").Split('\n'));
                    // Pairs of name and base64 data.
                    for (int j = 0; j + 1 < attachments.Length; j += 2)
                    {
                        // Path.GetFileName keeps only the last name component, so the file lands
                        // directly in the report folder. A repeated name overwrites the earlier
                        // file. If Decode returns null, Path.Combine throws and the batch ends in
                        // the catch.
                        File.WriteAllBytes(Path.Combine(connectionParameters.reportFolder, Path.GetFileName(Decode(attachments[j]))),
                            Convert.FromBase64String(attachments[j + 1]));
                    }
                }
                // Deleting from the end keeps the lower indices valid.
                for (int i = count - 1; i >= 0; i--)
                    popHandler.DeleteMail(i);

                return mailList.Length > count;
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in EmailWorker::ProcessBatchOfMails " + ex.Message);
                // A failure while saving happens before any deletion, so the mails of this batch
                // stay on the server.
                return false;
            }
            finally
            {
                if (popHandler != null)
                    popHandler.Disconnect();
            }
        }

        /// <summary>
        /// Uses reflection to find non-public instance fields of the client that Module1.Filter
        /// matches against the two names. Only when exactly one field matches is it set to "1".
        /// Zero or several matches leave the client unchanged. Errors are logged and ignored, so
        /// sending goes on regardless.
        /// </summary>
        private static void DropLocalHostNameField(ref SmtpClient smtp)
        {
            object[] fieldNames = new object[2]
			{
			"localHostName",
			"clientDomain"
			};
            MemberInfo[] miArray = null;

            Type t = null;
            t = smtp.GetType();

            try
            {
                //Pull out all of the specified nonpublic fields
                miArray = t.FindMembers(MemberTypes.Field,
                                       BindingFlags.Instance | BindingFlags.NonPublic,
                                       new MemberFilter(Module1.Filter),
                                       fieldNames);
                if ((miArray.Length == 1))
                {
                    FieldInfo holder = t.GetField(miArray[0].Name, BindingFlags.Instance | BindingFlags.NonPublic);
                    holder.SetValue(smtp, "1");
                }

            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in Utilities::SendTestEmail::DropLocalHostNameField " + ex.Message);
            }

        }

        /// <summary>
        /// Scans for a line starting with "--". It joins the non-empty lines after it into one
        /// header, and a later "--" line restarts the header. At a blank line it collects the
        /// following lines that pass CheckBase64 as the part's data. Example: "--b", "Content-Type:
        /// x; name=\"a.csv\"", "", "QUJD", "--b--" gives ["a.csv", "QUJD"]. Parts with no name or
        /// filename value are dropped.
        /// </summary>
        private static string[] FilterArray(string[] lines)
        {
            ArrayList namesAndData = new ArrayList(lines.Length);
            for (int i = 0; i < lines.Length; i++)
                if (!String.IsNullOrEmpty(lines[i]) && lines[i].IndexOf("--") == 0)
                {
                    String header = lines[i];
                    bool done = false;
                    // When the blank line is found, the loop's own increment leaves i on the first
                    // body line.
                    for (i++; !done && i < lines.Length; i++)
                        if (!String.IsNullOrEmpty(lines[i]) && lines[i].IndexOf("--") != 0)
                            header += " " + lines[i];
                        else if (String.IsNullOrEmpty(lines[i]))
                            done = true;
                        else
                            header = lines[i];
                    // A part whose first body line fails CheckBase64 gets empty data, so it is
                    // saved as an empty file.
                    StringBuilder sb = new StringBuilder("");
                    for (done = false; !done && i < lines.Length; i++)
                    {
                        if (CheckBase64(lines[i]))
                        {
                            sb = sb.Append(lines[i]);
                            continue;
                        }
                        done = true;
                        // Stepping back before break, which skips this loop's increment, lets the
                        // outer loop's increment land on the non-base64 line. That line can then
                        // be tested as the next boundary.
                        i--;
                        break;
                    }
                    // ExtractValue matches its key anywhere in the header, so "name" is also found
                    // inside "filename". The filename lookup only runs when that first search
                    // yields nothing.
                    string name = ExtractValue(header, "name");
                    if (String.IsNullOrEmpty(name))
                        name = ExtractValue(header, "filename");
                    if (!String.IsNullOrEmpty(name))
                    {
                        namesAndData.Add(name);
                        namesAndData.Add(sb.ToString());
                    }
                }
            return CvtFunctions.ConvertArrayToArrayOfStrings(namesAndData.ToArray());
        }
        /// <summary>
        /// True only for a non-empty line built wholly from the base64 alphabet and '='. Length and
        /// padding are not checked here. Malformed data surfaces later in Convert.FromBase64String.
        /// </summary>
        private static bool CheckBase64(string line)
        {
            if (String.IsNullOrEmpty(line))
            {
                return false;
            }
            string base64Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=";
            for (int i = 0; i < line.Length; i++)
            {
                if (base64Chars.IndexOf(line[i]) == -1)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Decodes the first =?charset?type?text?= encoded word it finds and returns only that
        /// decoded text. Text outside the encoded word is dropped. Input without a match comes back
        /// unchanged. An unknown charset, bad base64 or a bad hex escape makes it return null.
        /// </summary>
        private static string Decode(string codedString)
        {
            string ret = null;
            Regex r = null;
            Match m;
            try
            {
                ret = codedString;
                r = new Regex(@"=\?(?<enc>.+?)\?(?<type>\w{1})\?(?<text>.+?)\?=", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                m = r.Match(codedString);
                if (m.Success)
                {
                    // The charset name from the match picks the Encoding used for the decoded
                    // bytes. Encoding.GetEncoding throws on a name it does not know.
                    Encoding enc = Encoding.GetEncoding(m.Groups["enc"].Value);
                    // Any type letter other than B is treated as Q.
                    string type = m.Groups["type"].Value.ToUpper();

                    if (type == "B")
                    {
                        ret = enc.GetString(Convert.FromBase64String(m.Groups["text"].Value));
                    }
                    else
                    {
                        // Q text is split on "_", so each underscore yields one space between the
                        // words. In a word holding "=", each =XX is a hex byte and the other
                        // characters are plain: "caf=C3=A9s" gives "caf", bytes C3 and A9, then "s".
                        string[] splitSymbols = { "_" };
                        string[] words = m.Groups["text"].Value.Split(splitSymbols, StringSplitOptions.None);
                        StringBuilder res = new StringBuilder();
                        for (int i = 0; i < words.Length; i++)
                        {
                            if (words[i].IndexOf('=') == -1)
                            {
                                res.Append(words[i]);
                            }
                            else
                            {
                                char[] splitSequenceSymbols = { '=' };
                                string[] normalWords = words[i].Split(splitSequenceSymbols);
                                // Characters before the first '=' are plain ASCII.
                                List<byte> letters = new List<byte>(Encoding.ASCII.GetBytes(normalWords[0]));
                                for (int j = 1; j < normalWords.Length; j++)
                                {
                                    // Each piece after '=' must start with two hex digits. A
                                    // shorter piece throws in Substring, and Decode returns null.
                                    letters.Add(Convert.ToByte(normalWords[j].Substring(0, 2), 16));
                                    letters.AddRange(Encoding.ASCII.GetBytes(normalWords[j].Substring(2)));
                                }
                                res.Append(enc.GetString(letters.ToArray()));
                            }
                            if (i + 1 < words.Length)
                                res.Append(" ");
                        }
                        ret = res.ToString();
                    }
                }
                return ret;
            }
            catch (Exception ex1)
            {
                Log.UpdateDevLog("Error in Utilities::Decode " + ex1.Message);
                return null;
            }
        }
        /// <summary>
        /// Finds key anywhere in str, ignoring case, then the next '=' after it, and returns either
        /// a quoted value or a space-delimited token. Absence gives "". Example: 'filename= "r
        /// 1.csv"' with key "filename" skips the space, finds the quote and returns r 1.csv. With
        /// 'name=r.csv' it returns r.csv.
        /// </summary>
        static private string ExtractValue(string str, string key)
        {
            int nameIndex;
            string lower_str = null;
            int quote_pos, end;
            string ret;

            if (!String.IsNullOrEmpty(str) && !String.IsNullOrEmpty(key))
            {
                lower_str = str.ToLower();
                string lower_key = key.ToLower();
                nameIndex = lower_str.IndexOf(lower_key);
                // At least one character must follow the key, and below, the '='. Otherwise there
                // is no value.
                if (nameIndex == -1 || nameIndex + key.Length >= lower_str.Length)
                {
                    return "";
                }
                nameIndex += key.Length;

                // The '=' need not follow the key directly. The first '=' anywhere after the key
                // is used.
                nameIndex = lower_str.IndexOf("=", nameIndex);
                if (nameIndex == -1 || nameIndex + 1 >= lower_str.Length)
                {
                    return "";
                }
                nameIndex += 1;
                // find string in quotes
                quote_pos = -1;
                // Skips spaces after '=' looking for an opening quote. Any other character sets
                // quote_pos to -1, marking an unquoted value. Only spaces up to the end leave
                // quote_pos equal to the length, which falls through to "".
                for (quote_pos = nameIndex; quote_pos < lower_str.Length; quote_pos++)
                {
                    if (lower_str[quote_pos] == '"')
                        break;
                    else
                    {
                        // if not white space then nothing in quotes
                        if (lower_str[quote_pos] != ' ')
                        {
                            quote_pos = -1;
                            break;
                        }
                    }
                }

                if ((quote_pos == -1) && quote_pos < lower_str.Length)
                {
                    // skip white spaces
                    while (nameIndex < lower_str.Length && lower_str[nameIndex] == ' ')
                        nameIndex++;
                    if (nameIndex < lower_str.Length)
                    {
                        // if we had any value for key
                        end = nameIndex;
                        while (end < lower_str.Length && lower_str[end] != ' ')
                            end++;

                        // Indices come from lower_str, but the text is cut from str, so the
                        // original case of the value is kept. Stray quotes inside the token are
                        // removed.
                        ret = str.Substring(nameIndex, end - nameIndex).Replace("\"", "");
                    }
                    else
                    {
                        ret = "";
                    }
                }
                else if ((quote_pos + 1) < lower_str.Length)
                {
                    // find string in quotes
                    end = lower_str.IndexOf("\"", quote_pos + 1) - 1;
                    // A quote that is never closed gives no value.
                    if (end < quote_pos)
                        return "";
                    ret = str.Substring(quote_pos + 1, end - quote_pos);
                }
                else
                {
                    ret = "";
                }
            }
            else
            {
                ret = "";
            }
            return ret;

        }

        /// <summary>
        /// Returns true when connecting, logging on or listing throws. The finally block
        /// disconnects in every case, including after the early return in the catch.
        /// </summary>
        private static bool IsConectionInvalid(MailboxParameters connectionParameters)
        {
            PopHandler popHandler = null;

            try
            {
                try
                {
                    // The handler connects and logs on in its constructor, so a wrong server or
                    // password fails here.
                    if (connectionParameters.secureConnection)
                    {
                        popHandler = new PopHandler(connectionParameters.popServer, 995, connectionParameters.username, connectionParameters.password,
                        connectionParameters.secureConnection, connectionParameters.timeout);
                    }
                    else
                    {
                        popHandler = new PopHandler(connectionParameters.popServer, 110, connectionParameters.username, connectionParameters.password,
                        connectionParameters.secureConnection, connectionParameters.timeout);
                    }
                    // The list itself is not used; only whether the call throws matters, so a null
                    // list still counts as valid.
                    popHandler.GetList();
                }
                catch (Exception)
                {
                    Log.UpdateDevLog("Error: Invalid POP connection settings");
                    return true;
                }
            }
            finally
            {
                if (popHandler != null)
                {
                    popHandler.Disconnect();
                }
            }

            return false;
        }


    }
}
