#region

using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#endregion

[assembly : AssemblyTitle(".NET 2.0 RadEditor for MCMS Placeholder")]
[assembly : AssemblyDescription(".NET 2.0 RadEditor for MCMS Placeholder")]

[assembly : ComVisible(false)]
