using System;
using System.ServiceModel;
using System.Text;
using DalvaLin.Common;
using DalvaLin.Logging;
using DalvaLin.Licenses;

public static class CommonAssemblyInfo
{
    public const string PRODUCT_NAME = "DalvaLin";
    public const string PRODUCT_FULL_NAME = "DalvaLin 2013";
    public const string PRODUCT_VERSION = "1.1";
    public const string AUTHOR = "Brivavio Solutions";

    public static new string ToString()
    {
        var infoBuilder = new StringBuilder();
        var logBuilder = infoBuilder.AppendLine(string.Format("OS: {0}", Environment.OSVersion));
        logBuilder = infoBuilder.AppendLine(string.Format("Runtime version: {0}", "unknown"));
        logBuilder = infoBuilder.AppendLine(string.Format("Target framework: {0}", "SpringObjects"));

        return infoBuilder.ToString();
    }
}
