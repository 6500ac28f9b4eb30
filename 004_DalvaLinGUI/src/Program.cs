/*
 * Starts the GUI. It sets up visual styles and the skin, sends exceptions from both the UI thread
 * and other threads to one message handler, and fixes the working directory. It then checks the
 * license and only after that runs the Main form.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Net.NetworkInformation;
using DalvaLin.Utils;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DalvaLin.Licenses;
using System.ServiceModel;

namespace DalvaLin.GUI
{
    static class Program
    {
        const string PURCHASE_URL = "http://www.purchase.example/confirm/purchase/PURCHASE_ID-purchase.html?mc=";
        
        [STAThread]
        static void Main()
        {
            
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            SkinManager.EnableFormSkins();
            DevExpress.UserSkins.BonusSkins.Register();
            DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle("Office 2010 Silver");


            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledException);
            Application.ThreadException += new ThreadExceptionEventHandler(ThreadException);

            // This runs before the license check so that the relative license file name resolves
            // against the application folder.
            Directory.SetCurrentDirectory(Application.StartupPath);

            // The app exits without opening any form when the license is invalid or in evaluation
            // and the evaluation dialog returns false. The dialog's purchase link ends with this
            // machine's id.
            if ( License.IsInValidOrEvaluation( "DalvaLin.license" ) && 
                !License.ShowEvaluationInfoDialog( PURCHASE_URL + License.GetMachineId(), "DalvaLin.license" ) )
            {
                return;
            }

            Application.Run(new Main());
        }


        static void ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception);
        }

        static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception. In that case the as-cast gives null, which
            // HandleException reports as an internal error.
            HandleException(e.ExceptionObject as Exception);
        }

        static void HandleException(Exception ex)
        {
            if ( ex is EndpointNotFoundException )
            {
                MsgUtils.ShowErrorMessage("DalvaLin service is unavailable.");
            }
            else if (ex != null)
            {
                MsgUtils.ShowErrorMessage(ex);
            }
            else
            {
                MsgUtils.ShowErrorMessage("Application internal error.");
            }
        }
    }
}
