// Stand-in for the device side of the mail plugin (Java class com.briralix.androidemail.sendemail.SendEmail): the mail app prints what it was handed: the subject, the address, the body and the attached file.
using System;
using System.IO;

namespace AndroidEmail
{
    public static class SendEmailNative
    {
        public const string ClassName = "com.briralix.androidemail.sendemail.SendEmail";

        // Send(activity, subject, address, body[, attachment, folder])
        internal static object Call(string method, object[] args)
        {
            if (method != "Send")
            {
                return null;
            }
            Console.WriteLine("Mail to " + args[2] + ": " + args[1] + "\n" + args[3]);
            if (args.Length > 4)
            {
                string attachment = (string)args[4];
                Console.WriteLine("Attached " + attachment + ":\n" + (File.Exists(attachment) ? File.ReadAllText(attachment) : "(no such file)"));
            }
            return null;
        }
    }
}
