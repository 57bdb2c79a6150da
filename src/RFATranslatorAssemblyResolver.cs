using System;
using System.IO;
using System.Reflection;

/// <summary>
/// Assembly Resolver that searches for missing rfatranslator managed assemblies in
/// the same folder.
/// </summary>
class RFATranslatorAssemblyResolver: IDisposable
{
    /// <summary>
    /// Subscribe to the current domain AssemblyResolve event for resolving RFATranslator assemblies.
    /// </summary>
    public RFATranslatorAssemblyResolver()
    {
        // The resolve lookups are rooted here: the folder holding this assembly, not the process
        // working directory.
        currentFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        AppDomain.CurrentDomain.AssemblyResolve += currentDomain_AssemblyResolve;
    }

    /// <summary>
    /// Unsubscribe from the current domain AssemblyResolve event.
    /// </summary>
    void UnregisterHandler()
    {
        AppDomain.CurrentDomain.AssemblyResolve -= currentDomain_AssemblyResolve;
    }

    ///<summary>
    /// Path where the current assembly is located.
    /// </summary>
    string currentFolder;

    /// <summary>
    /// Called when the current application domain resolves a reference to an assembly.
    /// </summary>
    /// <param name="sender"> not used.</param>
    /// <param name="args">Describes the argument that the AssemblyResolver handles.</param>
    /// <returns> Loaded assembly or null.</returns>
    private Assembly currentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
    {

        string assemblyName = args.Name;
        string dllName;
        if(assemblyName.Contains(",")) // Strip the version number info from the assembly filename
        {
            dllName = assemblyName.Substring(0, assemblyName.IndexOf(",")) + ".dll";
        }
        else
        {
            dllName = assemblyName + ".dll";
        }
        string fileName;
        // The match is case-insensitive, so any casing of the interop name is redirected to the
        // subfolder.
        if (String.Equals(dllName, "Autodesk.Inventor.Interop.dll", StringComparison.OrdinalIgnoreCase))
        {
            // Load the public assembly to work around the restriction that prevents loading signed assemblies
            // from the same directory that native tools are defined. 
            fileName = Path.Combine(currentFolder, "Public Assemblies");
            fileName = Path.Combine(fileName, dllName);
        }
        else
        {
            fileName = Path.Combine(currentFolder, dllName);
        }
        // Returning null lets other AssemblyResolve handlers, or the normal load failure, take
        // over instead of throwing here.
        if(!File.Exists(fileName)) // check that it's there.
        {
            return null;
        }
        // LoadFrom puts the assembly in the load-from context, so its own dependencies are probed
        // next to it.
        var asm = Assembly.LoadFrom(fileName);
        if (asm == null)
        {
            throw new FileLoadException(string.Format("Failed to load {0} from {1}.", dllName, currentFolder));
        }
        return asm;
    }

#region IDisposable Support
    /// <summary>
    /// Only the disposing path unsubscribes; there is no finalizer, so a resolver that is never
    /// disposed stays subscribed.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

#endregion
}
