using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("DalvaLin.Core")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Brivavio Solutions Inc")]
[assembly: AssemblyProduct("DalvaLin")]
[assembly: AssemblyCopyright("Copyright © Brivavio Solutions 2013")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyVersion("1.0.0.1")]
[assembly: AssemblyFileVersion("1.0.0.1")]
