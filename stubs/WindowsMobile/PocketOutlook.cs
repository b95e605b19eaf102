// Stand-in for the phone's mail program (Microsoft.WindowsMobile.PocketOutlook): the compose form is a plain window that lists each attachment's path and size.
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class Attachment
    {
        private string _FileName;

        public Attachment(string fileName)
        {
            _FileName = fileName;
        }

        public string FileName
        {
            get { return _FileName; }
        }
    }

    public class AttachmentCollection : List<Attachment>
    {
    }

    public class EmailMessage
    {
        private AttachmentCollection _Attachments = new AttachmentCollection();

        public AttachmentCollection Attachments
        {
            get { return _Attachments; }
        }
    }

    public static class MessagingApplication
    {
        /// <summary>
        /// Opens a new compose window for the message and returns at once, as the phone does.
        /// </summary>
        public static void DisplayComposeForm(EmailMessage message)
        {
            Form form = new Form();
            form.Text = "New Message";
            ListBox list = new ListBox();
            list.Name = "attachments";
            list.Dock = DockStyle.Fill;
            foreach (Attachment attachment in message.Attachments)
            {
                list.Items.Add(string.Format("{0} ({1} bytes)", Path.GetFullPath(attachment.FileName), new FileInfo(attachment.FileName).Length));
            }
            form.Controls.Add(list);
            form.Show();
        }
    }
}
