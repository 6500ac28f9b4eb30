/*
 * Property-grid editors for configuration objects. One opens a modal save-file dialog for a log
 * file name. The other fills a drop-down with the names of the S3 buckets reachable with the keys
 * held on the edited object. Both return the incoming value when the user makes no choice.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Amazon;

namespace DalvaLin.Editors
{
    /// <summary>
    /// Picks a log file name in a save-file dialog.
    /// </summary>
    public class SaveFileNameEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The current value seeds the dialog; a value that is not a string gives no starting
            // name.
            using (var dialog = new SaveFileDialog { FileName = value as string, Filter = "Log files (*.log)|*.log|All files (*.*)|*.*" })
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : value;
        }
    }

    /// <summary>
    /// Lists the buckets of the account whose keys the edited S3 configuration holds.
    /// </summary>
    public class SelectBucketNameEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            // Both keys are read by property name from the edited object, so this editor works
            // only on objects that expose AccessKeyId and SecretAccessKeyId as string properties.
            var properties = TypeDescriptor.GetProperties(context.Instance);
            var accessKeyId = (string)properties["AccessKeyId"].GetValue(context.Instance);
            var secretAccessKeyId = (string)properties["SecretAccessKeyId"].GetValue(context.Instance);
            using (var client = AWSClientFactory.CreateAmazonS3Client(accessKeyId, secretAccessKeyId))
            using (var list = new ListBox())
            {
                // Bucket names are fetched from S3 each time the drop-down opens.
                list.Items.AddRange(client.ListBuckets().Buckets.Select(b => (object)b.BucketName).ToArray());
                list.SelectedItem = value;
                // DropDownControl blocks until the drop-down closes, so the selection is read only
                // after the user has clicked.
                list.Click += (s, e) => service.CloseDropDown();
                service.DropDownControl(list);
                // Null when nothing is selected, for example when the current value is not among
                // the buckets and the user closes without clicking; the old value is then kept.
                return list.SelectedItem ?? value;
            }
        }
    }
}
