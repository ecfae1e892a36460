/*
 * Loads assemblies that are embedded as manifest resources of this assembly whenever the runtime
 * cannot resolve one on its own. Initialize builds one resolver, and its constructor attaches
 * OnAssemblyResolve to the current AppDomain's AssemblyResolve event. On each request, the handler
 * reduces the name to its short form and turns that into a resource name. It then loads the
 * resource bytes as an assembly and caches the result by short name. Later requests are answered
 * from the cache.
 */
using System;
using System.Collections;
using System.Reflection;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AssemblyResolution
{
	internal class EmbeddedAssemblyResolver
	{
		/// <summary>
		/// Keyed by short name (the text before the first comma). It is created lazily on the first
		/// resolve request.
		/// </summary>
		private Hashtable loadedAssemblies;

		/// <summary>
		/// Makes Initialize attach the handler only on its first call.
		/// </summary>
		static bool initialized;

		// Constructor
		public EmbeddedAssemblyResolver()
		{
			AppDomain currentDomain = AppDomain.CurrentDomain;
			currentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
		}

		internal static void Initialize()
		{
			if (initialized == false)
			{
				initialized = true;                
                new EmbeddedAssemblyResolver();
			}
		}

		private Assembly OnAssemblyResolve(Object sender, ResolveEventArgs args)
		{
			if (loadedAssemblies == null)
			{
				loadedAssemblies = new Hashtable();
			}
            if (loadedAssemblies[GetShortName(args.Name.Trim())] == null) {
                try {
                    RSACryptoServiceProvider.UseMachineKeyStore = true;

                    MD5 md5 = new MD5CryptoServiceProvider();
                    byte[] bytes = Encoding.Unicode.GetBytes(GetShortName(args.Name.Trim()));
                    // The resource name is the fixed prefix plus the Base64 form of the MD5 hash
                    // of the short name's UTF-16 bytes.
                    var resName = "b0494a1f-4bd3-" + Convert.ToBase64String(md5.ComputeHash(bytes));
                    Stream manifestResourceStream = typeof(EmbeddedAssemblyResolver).Assembly.GetManifestResourceStream(resName);
                    if (manifestResourceStream != null) {
                        try {
                            BinaryReader binaryReader = new BinaryReader(manifestResourceStream);
                            binaryReader.BaseStream.Position = 0L;
                            byte[] array = new byte[manifestResourceStream.Length];
                            binaryReader.Read(array, 0, array.Length);
                            binaryReader.Close();
                            Assembly assembly = Assembly.Load(array);
                            // Hashtable.Add throws on an existing key, and the enclosing catch
                            // absorbs that.
                            loadedAssemblies.Add(GetShortName(assembly.FullName.Trim()), assembly);
                        } catch { }
                    }
                } catch (Exception) { }
            }
			string fullName = "";
			string shortName = "";
			Assembly resolved = null;
			try
			{
				fullName = args.Name.Trim();
				shortName = GetShortName(fullName);
				if (loadedAssemblies[shortName] != null)
				{
					resolved = (Assembly)loadedAssemblies[shortName];
				}
			}
			catch
			{
			}
			// Returning null tells the runtime that this handler could not resolve the assembly.
			return resolved;
		}

		private string GetShortName(string assemblyName)
		{
			int commaIndex = 0;
			string shortName = "";
			assemblyName = assemblyName.Trim();
			commaIndex = assemblyName.IndexOf(',');
			// IndexOf returns -1 when there is no comma, so the whole trimmed name is returned.
			if (commaIndex >= 0)
			{
				shortName = assemblyName.Substring(0, commaIndex);
				return shortName;
			}
			return assemblyName;
		}
	}

}
