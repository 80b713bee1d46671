/*
 * Sends one HTML mail through an SMTP server using explicit credentials and optional file
 * attachments. A send failure comes back as the exception message string instead of an exception,
 * and an empty return means success.
 */
using System;
using System.Net;
using System.Net.Mail;

namespace Talnevia.fun
{
    /// <summary>
    /// 邮件发送类
    /// </summary>
    public class Email
    {
        #region SendEmail
        /// <summary>
        /// 发送邮件带附件
        /// </summary>
        /// <param name="from">发件人地址</param>
        /// <param name="to">收件人地址</param>
        /// <param name="subject">邮件标题</param>
        /// <param name="body">邮件正文</param>
        /// <param name="host">发送邮件的服务器地址</param>
        /// <param name="UserName">发送者登录名</param>
        /// <param name="PassWord">发送者密码</param>
        /// <param name="Attachments">附件地址列表，以逗号分隔</param>
        /// <returns>返回错误信息，如果sendmail成功返回为空</returns>
        public static string SendEmail(string from, string to, string subject, string body, string host, string UserName, string PassWord, string Attachments)
        {
            // Stays empty when Send succeeds, so callers test the result for emptiness to detect
            // success.
            string err = "";
            MailMessage message = new MailMessage(from, to, subject, body);
            message.IsBodyHtml = true;

            message.Priority = MailPriority.Normal;
            // Body and subject use the server's default system encoding, so how non-ASCII text is
            // sent depends on that machine's code page.
            message.BodyEncoding = System.Text.Encoding.Default;
            message.SubjectEncoding = System.Text.Encoding.Default;
            if (!string.IsNullOrEmpty(Attachments))
            {
                // Each comma-separated entry is treated as a file path. An entry that cannot be
                // opened throws here, outside the try block, so that error reaches the caller
                // instead of err.
                foreach (string file in Attachments.Split(','))
                {
                    message.Attachments.Add(new Attachment(file, System.Net.Mime.MediaTypeNames.Application.Octet));
                }
            }

            SmtpClient mailclient = new SmtpClient(host);
            mailclient.UseDefaultCredentials = false;
            mailclient.Credentials = new NetworkCredential(UserName, PassWord);
            mailclient.DeliveryMethod = SmtpDeliveryMethod.Network;
            try
            {
                mailclient.Send(message);
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            finally
            {
                // Runs whether Send succeeded or threw; disposing the message also disposes its
                // attachments and releases their file handles.
                message.Dispose();
                mailclient.Dispose();
            }
            return err;
        }
        #endregion

    }
}
