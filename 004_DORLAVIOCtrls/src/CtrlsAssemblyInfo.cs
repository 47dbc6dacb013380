using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

[assembly: AssemblyTitle("DORLAVIO.Ctrls")]
[assembly: AssemblyDescription("Provides controls that working fine with DORLAVIO.")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Software")]
[assembly: AssemblyProduct("Windows User Library")]
[assembly: AssemblyCopyright("Copyright © 2009-2013 Example Software")]
[assembly: AssemblyVersion("2.3.2.121")]
