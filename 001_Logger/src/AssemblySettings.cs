/*
 * Reads a separate ".config" file that sits next to an assembly. It returns one Hashtable of
 * attributes for each element that matches an XPath expression, built by SingleTagSectionHandler.
 * Any failure, such as a missing or malformed file, returns null instead of throwing.
 */
using System.Configuration;
using System.Reflection;
using System.Collections;
using System.Xml;

public class AssemblySettings
{
	public static System.Collections.ArrayList GetConfigCollection( string sectionName )
	{
		// GetCallingAssembly resolves to the assembly whose code called this overload, so each
		// caller reads the config file beside its own assembly.
		return GetConfigCollection( System.Reflection.Assembly.GetCallingAssembly(), sectionName );
	}

	public static System.Collections.ArrayList GetConfigCollection( System.Reflection.Assembly assembly, string sectionName )
	{
		try
		{
		XmlDocument document = new XmlDocument();
		document.XmlResolver = null;
		// CodeBase is a URI, which XmlTextReader accepts as a location; DTDs are ignored and no
		// resolver is set, so external entities are not fetched.
		XmlTextReader reader = new XmlTextReader( assembly.CodeBase + ".config" );
		reader.DtdProcessing = DtdProcessing.Ignore;
		reader.XmlResolver = null;
		try
		{
			ArrayList list = new ArrayList();

			document.Load( reader );

			XmlNodeList nodes = document.SelectNodes( sectionName );
			foreach ( XmlNode node in nodes )
			{
				SingleTagSectionHandler sectionHandler = new SingleTagSectionHandler();
				list.Add( (Hashtable)sectionHandler.Create( null, null, node ) );
			}
			return list;
		}
		finally
		{
			if ( reader != null )
			{
				reader.Close();
			}
		}}
		catch( System.Exception )
		{
			return null;
		}
	}
}
