using System;
using System.Reflection;
using System.Collections;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Encapsulates a Hashtable which contains object instancesor.
	/// </summary>
	internal class ObjectInstanceDictionary : DictionaryBase
	{
		/// <summary>
		/// Object instance with the given qualified name.
		/// </summary>
		public object this[ string objectQualifiedName ]
		{
			get
			{
				// DictionaryBase wraps a Hashtable, so a missing key returns null here instead of
				// throwing.
				return Dictionary[objectQualifiedName];
			}
			set
			{
				Dictionary[objectQualifiedName] = value;
			}
		}

		/// <summary>
		/// Adds an object instance to the dictionary.
		/// </summary>
		/// <param name="objectQualifiedName">The fully-qualified object name.</param>
		/// <param name="instance">The instance.</param>
		public void Add(string objectQualifiedName, object instance)
		{
			// Add throws on a duplicate name, unlike the indexer setter, which overwrites the
			// existing entry.
			Dictionary.Add( objectQualifiedName, instance);
		}

		/// <summary>
		/// Removes an object instance from the dictionary.
		/// </summary>
		/// <param name="objectQualifiedName">The fully-qualified object name.</param>
		public void Remove(string objectQualifiedName)
		{
			Dictionary.Remove(objectQualifiedName);
		}

		/// <summary>
		/// Indicates whether an instance exists in this dictionary.
		/// </summary>
		/// <param name="objectQualifiedName">The fully-qualified object name.</param>
		/// <returns>true if an instance exists in this dictionary for the specified object, otherwise false.</returns>
		public bool Contains(string objectQualifiedName)
		{
			return Dictionary.Contains(objectQualifiedName);
		}
	}


	/// <summary>
	/// ObjectInstanceManager.  Provides a method for dynamically loading an assembly and creating/saving
	/// instances of an object within that assembly.
	/// </summary>
	public class ObjectInstanceManager
	{
		/// <summary>
		/// The cache is keyed by the qualified type name only, so the same name requested with a
		/// different assembly path returns the first cached instance.
		/// </summary>
		private ObjectInstanceDictionary _instances;
		private Log _log;

		/// <summary>
		/// Constructs a new ObjectInstanceManager instance, with the specified logger.
		/// </summary>
		/// <param name="logger">A logger object to use for logging messages.</param>
		public ObjectInstanceManager( Log logger )
		{
			_instances = new ObjectInstanceDictionary();
			_log = logger;
		}

		/// <summary>
		/// Retrieves an instance of the object from the given assembly.  First attempts to retrieve a cached instance.  If not present,
		/// a new instance is created, cached, and returned.
		/// </summary>
		/// <param name="assemblyPath">Path to the dll in which to find the object's implementation.</param>
		/// <param name="objectQualifiedName">Fully qualified name of the object to create (namespace.class).</param>
		/// <returns></returns>
		public object GetInstance( string assemblyPath, string objectQualifiedName )
		{
			// The check, the load and the add are not synchronized; two threads missing the cache
			// together can both create an instance, and the second Add then throws on the
			// duplicate key.
			if( !_instances.Contains(objectQualifiedName) )
			{
				try
				{
					_log.Write(LogLevel.Verbose, "Attempting to load assembly ({0}) in order to create an instance of ({1}).", assemblyPath, objectQualifiedName );
					Assembly dynLib = Assembly.LoadFrom( assemblyPath );
					// CreateInstance returns null when the type is not found in the assembly; that
					// case is logged but nothing is cached or thrown.
					object o = dynLib.CreateInstance(objectQualifiedName);

					if( o != null)
					{
						_log.Write(LogLevel.Verbose, "Successfully loaded and created an instance of ({0}).", objectQualifiedName );
						_instances.Add( objectQualifiedName, o );
					}
					else
					{
						_log.Write(LogLevel.Error, "Failed to created an instance of ({0}).", objectQualifiedName );						
					}
				}
				catch( System.IO.FileNotFoundException exFNF )
				{
					// FusionLog holds the binder's probing details, which show why the assembly
					// file could not be located.
					_log.Write( LogLevel.Error, "Error loading file: {0}.  \r\nFusionLog: {1}.  \r\nFailed to create an instance of the object '{2}' in Assembly '{3}'.", exFNF.Message, exFNF.FusionLog, objectQualifiedName, assemblyPath, exFNF );
					throw exFNF;
				}
				catch( Exception ex )
				{
					_log.Write( LogLevel.Error, "Failed to create an instance of the object '{0}' in Assembly '{1}'.", objectQualifiedName, assemblyPath );
					throw ex;
				}
			}

			// After a failed creation this returns null, and the next call tries to load the
			// assembly again.
			return _instances[objectQualifiedName];
		}

		/// <summary>
		/// Clears the cached instances.
		/// </summary>
		public void Clear()
		{
			// Removes only the cached references. Assemblies loaded with LoadFrom stay loaded in
			// the application domain.
			_instances.Clear();
		}

	}


}
