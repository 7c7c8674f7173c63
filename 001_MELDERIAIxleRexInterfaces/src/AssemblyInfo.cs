using System.Reflection;
using System.Runtime.CompilerServices;
using System.Resources;
using System;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.


// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.

[assembly: ComVisible(false)]


[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("MELDERIA")]
[assembly: AssemblyCopyright("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyTitle("MELDERIA.IxleRex.Interfaces")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersion("3.2.7.0")]
[assembly: AssemblyFileVersion("3.2.7.0")]
[assembly: AssemblyProduct("MELDERIA.IxleRex.Interfaces")]

[assembly: AssemblyInformationalVersion("3.2.7.0")]
