using System.Reflection;

[assembly: AssemblyTitle("Backup Scheduler")]
[assembly: AssemblyProduct("Backup Scheduler")]
[assembly: AssemblyCompany("Backup Scheduler Developers")]
[assembly: AssemblyCopyright("Copyright (c) Backup Scheduler Developers")]
[assembly: AssemblyVersion("1.0.0.0")]
