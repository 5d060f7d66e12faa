using System;
using System.Reflection;

[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyCopyright("Copyright (c) priromex")]

namespace priromex.LogLady {

// The version and copyright of this assembly, as the title bar of frmMain shows them.
public static class AssemblyAttributes {
	public static Version AssemblyVersion {
		get { return Assembly.GetExecutingAssembly().GetName().Version; }
	}

	public static string AssemblyCopyright {
		get { return ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute))).Copyright; }
	}
}
}
