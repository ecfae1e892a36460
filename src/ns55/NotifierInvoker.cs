/*
 * Turns one external-notifier setting into an action: start a program, send a mail, or write a
 * text file. The caller's format delegate fills the texts from args, and findSender supplies the
 * mail server. Nothing is caught, so every failure reaches the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Mail;
using TorlaLia.DevFrameworkLib.ExtendData.Entity;
using TorlaLia.DevFrameworkLib.ExternalNotifier.Entity;

namespace ns55
{
    /// <summary>
    /// Carries out an external notifier of a sync project. Errors are thrown to the caller.
    /// </summary>
    public static class NotifierInvoker
    {
        /// <summary>
        /// Runs the notifier by its NotifierType: runs a file with arguments (waiting for its end when
        /// ExecuteFileIsWait), sends a mail through the sender found by login, or writes (appends) a
        /// file. Each text goes through format(text, args) first.
        /// </summary>
        public static void smethod_0(ExternalNotifierObject notifier, object[] args, Func<string, object[], string> format, Func<string, EMailSenderObject> findSender)
        {
            // A NotifierType matching none of these cases falls through and does nothing.
            switch (notifier.NotifierType)
            {
                case ExternalNotifierType.ExecuteFile:
                {
                    // Only the arguments are formatted; the file path is used as stored.
                    // Process.Start can return null when no new process is started, which is why
                    // the wait checks for null.
                    using (Process process = Process.Start(notifier.ExecuteFilePath, format(notifier.ExecuteFileArgs, args)))
                    {
                        if (notifier.ExecuteFileIsWait && process != null)
                        {
                            process.WaitForExit();
                        }
                    }
                    break;
                }
                case ExternalNotifierType.SendMail:
                {
                    // A null findSender counts as a sender that was not found, so both cases end
                    // in the exception below.
                    EMailSenderObject sender = findSender == null ? null : findSender(notifier.SendMailSender);
                    if (sender == null)
                    {
                        throw new InvalidOperationException("Mail sender not found: " + notifier.SendMailSender);
                    }
                    using (MailMessage message = new MailMessage())
                    using (SmtpClient client = new SmtpClient(sender.ServerAddress, sender.ServerPort))
                    {
                        // The same SendMailSender text is the look-up key and the From address, so
                        // it must parse as a mail address or MailAddress throws.
                        message.From = new MailAddress(notifier.SendMailSender);
                        message.To.Add(notifier.SendMailReceiver);
                        message.Subject = format(notifier.SendMailTitle, args);
                        message.Body = format(notifier.SendMailContent, args);
                        client.EnableSsl = sender.EnableSsl;
                        // With no login name, no credentials are set and the mail is sent without
                        // authentication.
                        if (!string.IsNullOrEmpty(sender.LoginName))
                        {
                            client.Credentials = new NetworkCredential(sender.LoginName, sender.LoginPwd);
                        }
                        client.Send(message);
                    }
                    break;
                }
                case ExternalNotifierType.WriteFile:
                {
                    // Append mode creates the file when it is missing; otherwise the file is
                    // replaced. Neither mode creates the folder.
                    string text = format(notifier.WriteFileContent, args);
                    if (notifier.WriteFileIsAppend)
                    {
                        File.AppendAllText(notifier.WriteFilePath, text);
                    }
                    else
                    {
                        File.WriteAllText(notifier.WriteFilePath, text);
                    }
                    break;
                }
            }
        }
    }
}
