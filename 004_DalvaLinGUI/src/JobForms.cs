/*
 * Defines a handler whose CancelEventArgs lets subscribers set Cancel on job setup.
 */
using System.ComponentModel;
using DevExpress.XtraEditors;
using DalvaLin.GUI.ClientAPI;
using DalvaLin.Common;

namespace DalvaLin.GUI
{
    public delegate void JobSetupConfirmation(object sender, CancelEventArgs e);
}
