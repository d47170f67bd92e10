using System;
using System.Collections;
using System.Reflection;
using System.Xml;
using System.Net;
using System.Globalization;
namespace TORRITIX
{
	/// <summary>
	/// Generic dynamic class creator (via reflection)
	/// </summary>
	public class ObjectHelper
	{
		/// <summary>
		/// Creates a new instance with the public parameterless constructor and copies every public
		/// instance property that is both readable and writable. Values are assigned as they are,
		/// so reference-typed properties end up shared between the source and the copy.
		/// </summary>
		public static object Clone(object source)
		{
			// source must not be null, because GetType is called on it before any check.
			Type tip = source.GetType();
			object newOb = null;
			//dubycovanie objektu
			if (tip != null)
			{
				Type[] emptyConstuctor = new Type[0];
				object[] emptyParamList = new object[0];
				PropertyInfo[] fis = tip.GetProperties(BindingFlags.Public | BindingFlags.Instance);
				ConstructorInfo constructor = tip.GetConstructor(emptyConstuctor);
				// With no parameterless constructor, or when it throws, newOb stays null. Each
				// SetValue below then fails inside its own try, so the method returns null.
				if (constructor != null)
				{
					try
					{
						newOb = constructor.Invoke(emptyParamList);
					}
					catch (Exception exc)
					{
						string msg = exc.Message;
					}
				}
				foreach (PropertyInfo fi in fis)
				{
					// WindowTarget is skipped by name. Any other property whose getter or setter
					// throws is silently left at its default in the copy.
					if (fi.CanWrite && fi.CanRead && fi.Name != "WindowTarget")
					{
						try
						{
							fi.SetValue(newOb, fi.GetValue(source, null), null);
						}
						catch
						{
						}
					}
				}
			}
			return newOb;
		}
		// **************************************************************
		public static DictionaryEntry GetData(XmlNode nd)
		{
			DictionaryEntry data = new DictionaryEntry();

			XmlNode name = nd.SelectSingleNode("@Name");
			if (name != null)
			{
				data.Key = name.Value;
				XmlNode typer = nd.SelectSingleNode("@Type");
				if (typer != null)
				{
					// The second lookup repeats the first with the same argument, so typ is still
					// null when the type cannot be resolved, and the value then stays null.
					Type typ = GetGlobalType(typer.Value);
					if (typ == null)
						typ = GetGlobalType(typer.Value);
					if (typer.Value == "System.String")
					{
						data.Value = nd.InnerText;
					}

					else if ((typer.Value.StartsWith("System.Xml.XmlNodeList")))
					{
						data.Value = nd.ChildNodes;

					}
					else if ((typer.Value.StartsWith("System.Xml.XPathNodeList")))
					{
						data.Value = nd.ChildNodes;
					}
					else if (typ != null)
					{
						MethodInfo met = typ.GetMethod("Parse", new Type[] { typeof(string) });
						if (met != null && met.IsStatic && met.IsPublic)
						{
							// The inner text is passed to Parse as it is. No decimal separator
							// adjustment or "null" check is done here, unlike GetParseObject.
							data.Value = met.Invoke(null, new object[] { nd.InnerText });
						}
					}
				}
			}
			return data;
		}
		// **************************************************************
		/// <summary>
		/// createObject an object
		/// </summary>
		public static object GetObject(string typename)
		{
			object obj = null;
			Type tip = GetGlobalType(typename);
			Type[] emptyConstuctor = new Type[0];
			object[] emptyParamList = new object[0];
			if (tip != null)
			{
				ConstructorInfo constructor = tip.GetConstructor(emptyConstuctor);
				if (constructor != null)
				{
					try
					{
						obj = constructor.Invoke(emptyParamList);
					}
					catch (Exception exc)
					{
						string msg = exc.Message;
					}
				}
			}
			return obj;
		}

		// Add 23.3.2010 for cooperation with plugin classes
		// Sometimes there is problem to load type assembly in dynamic operation like object creation or method invoke
		// Fix: Using GetGlobalType() function instead of System.Type.GetType()
		public static Type GetGlobalType(string typename)
		{
			// The lookup runs in up to three stages, each ignoring case. First the default loader
			// is tried, then the entry assembly, then each assembly it references. The first match
			// wins, so when two referenced assemblies define the same name, their reference order
			// decides.
			Type tip = System.Type.GetType(typename, false, true);
			if (tip == null)
			{
				Assembly asm = Assembly.GetEntryAssembly();
				if (asm != null)
				{
					tip = asm.GetType(typename, false, true);
					if (tip == null)
					{
						
						// Only the text before the first comma is kept, so any assembly part of
						// the name is dropped. For example, "A.B, Lib" is tried as "A.B,
						// <referenced full name>" for every reference.
						string[] nameSplit = typename.Split(new Char[] { ',' });
						AssemblyName[] asmnames = asm.GetReferencedAssemblies();
						for (int i = 0; i < asmnames.Length; i++)
						{
							tip = System.Type.GetType(String.Format("{0}, {1}", nameSplit[0], asmnames[i].FullName), false, true);
							if (tip != null)
								break;
						}

					}
				}
			}
			return tip;
		}

		// Support for external classes dynamic loading
		public static object InvokeStaticMethod(string objecttype, string staticmethod)
		{
			Type tip = GetGlobalType(objecttype);
			if (tip != null && staticmethod != String.Empty)
			{
				object[] paramList = new object[0];
				Type[] paramTypes = new Type[0];
				MethodInfo met = tip.GetMethod(staticmethod, paramTypes);
				if (met != null && met.IsStatic && met.IsPublic)
				{
					return met.Invoke(null, paramList);
				}
			}
			return null;
		}


		/// <summary>
		/// createObject an object from xml node
		/// </summary>
		public static object GetObject(XmlNode nd)
		{
			object obj = null;
			string staticmethodname = "";
			XmlNode type1 = nd.SelectSingleNode("@Type");
			if (type1 != null)
			{
				Type tip = GetGlobalType(type1.Value);
				XmlNodeList paramnodes = nd.SelectNodes("PARAM");
				// create paramlists
				object[] paramList = new object[paramnodes.Count];
				Type[] paramTypes = new Type[paramnodes.Count];
				if (paramnodes.Count > 0)
				{
					int pcount = 0;
					foreach (XmlNode paramnode in paramnodes)
					{
						object param = GetParseObject(paramnode);
						paramList[pcount] = param;
						// Overloads are chosen by the runtime type of each parsed value, so a
						// PARAM has to parse to exactly the declared parameter type. A null keeps
						// its place with the type the PARAM names.
						paramTypes[pcount] = param != null ? param.GetType() : GetTypeObject(paramnode) ?? typeof(object);
						pcount++;
					}
				}
				// create an object
				// support for static methods
				XmlNode statmet = nd.SelectSingleNode("@StaticMethod");
				if (statmet != null)
				{
					staticmethodname = statmet.Value;
				}
				if (tip != null)
				{
					// When StaticMethod is present it takes priority over the constructor. Its
					// result is returned and gets its PROPERTY children applied like a constructed
					// object.
					if (staticmethodname != string.Empty)
					{
						MethodInfo met = tip.GetMethod(staticmethodname, paramTypes);
						if (met != null && met.IsStatic && met.IsPublic)
						{
							obj = met.Invoke(null, paramList);
						}
					}
					else
					{
						ConstructorInfo constructor = tip.GetConstructor(paramTypes);
						if (constructor != null)
						{
							try
							{
								obj = constructor.Invoke(paramList);
							}
							catch (Exception exc)
							{
								string msg = exc.Message;
							}
						}
					}
				}
				// set propertys
				if (obj != null)
				{
					SetPropertys(nd, obj);
				}
			}
			return obj;
		}

		/// <summary>
		/// reflection of nonpublic methods
		/// invoke method with params
		/// </summary>
		public static object InvokeMethod(XmlNode nd, object obj)
		{
			XmlAttribute methodname = nd.Attributes["MethodName"];
			if (methodname != null)
			{
				XmlNodeList paramnodes = nd.SelectNodes("PARAM");
				object[] paramList = new object[paramnodes.Count];
				Type[] paramTypes = new Type[paramnodes.Count];
				if (paramnodes.Count > 0)
				{
					int pcount = 0;
					foreach (XmlNode paramnode in paramnodes)
					{
						object param = GetParseObject(paramnode);
						// As in GetObject, null parameters are kept in position here. The method
						// is matched by its name and these parameter types among non-public
						// instance methods.
						Type typeparam = GetTypeObject(paramnode);
						paramList[pcount] = param;
						paramTypes[pcount] = typeparam;
						pcount++;
					}
				}
				MethodInfo met = obj.GetType().GetMethod((string)methodname.Value, BindingFlags.Instance | BindingFlags.NonPublic, null, paramTypes, null);

				if (met != null)
				{
					return met.Invoke(obj, paramList);
				}
			}
			return null;
		}




		/// <summary>
		/// Sets propertys loaded from xml node
		/// </summary>
		public static void SetPropertys(XmlNode nd, object obj)
		{
			SetPropertys(nd.SelectNodes("PROPERTY"), obj);
			SetPropertyObjects(nd.SelectNodes("PROPERTYOBJECT"), obj);
		}
		/// <summary>
		///  Sets propertys loaded from xml child nodes
		/// </summary>
		public static void SetPropertys(XmlNodeList prpl, object obj)
		{
			object[] paramList = new object[prpl.Count];
			foreach (XmlNode pnode in prpl)
			{
				object param = GetParseObject(pnode);
				// set propery value
				PropertyInfo pi;
				XmlNode name = pnode.SelectSingleNode("@Name");
				if (name != null)
				{
					pi = obj.GetType().GetProperty(name.Value,
					BindingFlags.IgnoreCase |
					BindingFlags.Instance |
					BindingFlags.Public | BindingFlags.SetProperty);
					if (pi != null)
					{
						// The exact type or a subclass is accepted; interface implementations and
						// boxed conversions such as int to long are not. A PROPERTY that parses to
						// null, for example the text "null", is skipped.
						if (param != null && (param.GetType() == pi.PropertyType || param.GetType().IsSubclassOf(pi.PropertyType)))
						{
							pi.SetValue(obj, param, null);
						}
					}
				}
			}
		} // end of SetPropertys static method
		/// <summary>
		/// Sets objects propertys 
		/// </summary>
		public static void SetPropertyObjects(XmlNodeList prpl, object obj)
		{
			object[] paramList = new object[prpl.Count];
			foreach (XmlNode pnode in prpl)
			{
				object param = GetObject(pnode);
				// set propery value
				PropertyInfo pi;
				XmlNode name = pnode.SelectSingleNode("@Name");
				if (name != null)
				{
					pi = obj.GetType().GetProperty(name.Value,
					BindingFlags.IgnoreCase |
					BindingFlags.Instance |
					BindingFlags.Public | BindingFlags.SetProperty);
					if (pi != null)
					{
						// GetObject returns null when the type cannot be built, and the property
						// is then skipped.
						if (param != null && (param.GetType() == pi.PropertyType || param.GetType().IsSubclassOf(pi.PropertyType)))
						{
							pi.SetValue(obj, param, null);
						}
					}
				}
			}
		} // end of SetPropertyObjects static method


		/// <summary>
		/// Serializes objects
		/// </summary>
		public static void SerializeObject(object objtoserialize, string name, XmlDocument doc)
		{
			// Only IFormattable values and strings are written; anything else is ignored without
			// notice. ToString uses the current culture, so a value such as a decimal may be
			// written with a separator that another culture's Parse reads differently.
			if (objtoserialize is System.IFormattable || objtoserialize is string)
			{
				// create element with attributes
				XmlElement param = doc.CreateElement("ITEM");
				XmlAttribute typeatr = doc.CreateAttribute("Type");
				typeatr.Value = objtoserialize.GetType().ToString();
				param.Attributes.Append(typeatr);
				XmlAttribute nameatr = doc.CreateAttribute("Name");
				nameatr.Value = name;
				param.Attributes.Append(nameatr);
				param.InnerText = objtoserialize.ToString();
				// The document must already have a root element, because each item is appended to
				// DocumentElement.
				doc.DocumentElement.AppendChild(param);
			}
		}
		// **************************************************************
		public static object GetParseObject(XmlNode nd)
		{
			// The inner XML is HTML-decoded first, so markup escaped as entities in the node is
			// parsed as real XML for the node-list types.
			return GetParseObject(nd, WebUtility.HtmlDecode(nd.InnerXml));
		}

		/// <summary>
		/// Obtains object type from xml tagu
		/// </summary>
		public static Type GetTypeObject(XmlNode nd)
		{

			string type1 = "";
			XmlNode typenode = nd.SelectSingleNode("@Type");
			if (typenode != null)
			{
				type1 = typenode.Value;
			}
			return GetGlobalType(type1);

		}
		/// <summary>
		/// parses object
		/// </summary>
		public static object GetParseObject(XmlNode nd, string stringtoparse)
		{
			string parsemethod = "Parse";
			string type1 = "";
			XmlNode parsemet = nd.SelectSingleNode("@ParseMethod");
			if (parsemet != null)
			{
				parsemethod = parsemet.Value;
			}
			XmlNode typenode = nd.SelectSingleNode("@Type");
			if (typenode != null)
			{
				type1 = typenode.Value;
			}
			return GetParseObject(type1, parsemethod, stringtoparse);

		}

		/// <summary>
		/// Parses object
		/// </summary>
		public static object GetParseObject(string typename, string stringtoparse)
		{
			return GetParseObject(typename, "Parse", stringtoparse);
		}

		/// <summary>
		/// Parse value via selected method
		/// </summary>
		public static object GetParseObject(string typename, string parsemethod, string stringtoparse)
		{
			object reto = null;
			Type tip = GetGlobalType(typename);

			// The literal text "null" and an unresolvable type both give null, never an exception.
			if (tip != null && stringtoparse != "null")
			{
				// for string and xml has be done another way
				if (typename == "System.String")
				{
					reto = (string)stringtoparse;
				}
				else if ((typename.StartsWith("System.Xml.XmlNodeList")))
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					// The text is wrapped in an XML root, so a fragment with several sibling
					// elements still loads. Malformed XML makes LoadXml throw.
					doc.LoadXml(string.Format("<XML>{0}</XML>", stringtoparse));
					reto = doc.FirstChild.ChildNodes;
				}
				else if ((typename.StartsWith("System.Xml.XPathNodeList")))
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.LoadXml(string.Format("<XML>{0}</XML>", stringtoparse));
					reto = doc.FirstChild.ChildNodes;
				}
				else if (typename == "System.Xml.XmlNode")
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.LoadXml(string.Format("<XML>{0}</XML>", stringtoparse));
					reto = doc.FirstChild;

				}
				else if (typename == "System.DBNull")
				{
					reto = DBNull.Value;
				}
				else if (tip.IsEnum)
				{
					reto = Enum.Parse(tip, stringtoparse);
				}
				else
				{
					if ((typename == "System.Decimal"))
					{
						// Both '.' and ',' are turned into the current culture's decimal separator
						// before Parse runs. For example, under a ',' culture, "1.5" becomes
						// "1,5". A value that also contains group separators is changed in the
						// same way.
						switch (NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
						{
							case ".":
								stringtoparse = stringtoparse.Replace(",", ".");
								break;
							case ",":
								stringtoparse = stringtoparse.Replace(".", ",");
								break;
						}
					}
					MethodInfo met = tip.GetMethod(parsemethod, new Type[] { typeof(string) });
					if (met != null && met.IsStatic && met.IsPublic)
					{
						reto = met.Invoke(null, new object[] { stringtoparse });
					}
				}
			}
			return reto;
		}

	} // end of ObjectHelper class
} // end of namespace  library
