/*
 * Emits empty assemblies into a temporary folder, puts a copy of the resolver beside them and
 * checks what Assembly.Load returns while the resolver lives and after it is disposed. EmitDll
 * returns each DLL's path, which the tests compare with the loaded Location. NewResolver builds
 * the resolver through reflection and returns it as IDisposable, so a using block sets its
 * lifetime.
 */
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Loader;
using Xunit;

// The test host resolves DLLs beside the test assembly itself, so each test works in a fresh folder
// holding its own copy of the resolver, loaded apart so that this folder is the one it searches.
public class ResolverTests
{
    readonly string dir = Directory.CreateTempSubdirectory().FullName;

    string EmitDll(string name, string folder = "")
    {
        var path = Path.Combine(dir, folder, name + ".dll");
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        var builder = new PersistedAssemblyBuilder(new AssemblyName(name), typeof(object).Assembly);
        builder.DefineDynamicModule(name);
        builder.Save(path);
        return path;
    }

    IDisposable NewResolver()
    {
        var copy = Path.Combine(dir, "RFATranslatorAssemblyResolver.dll");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "RFATranslatorAssemblyResolver.dll"), copy);
        var type = new AssemblyLoadContext(null).LoadFromAssemblyPath(copy).GetType("RFATranslatorAssemblyResolver")!;
        // Passing true lets Activator use a non-public parameterless constructor.
        return (IDisposable)Activator.CreateInstance(type, true)!;
    }

    [Fact]
    public void ResolvesFromItsFolderByFullOrBareName()
    {
        var full = EmitDll("FullNamed");
        var bare = EmitDll("BareNamed");
        using (NewResolver())
        {
            Assert.Equal(full, Assembly.Load("FullNamed, Version=2.5.0.0, Culture=neutral, PublicKeyToken=null").Location);
            Assert.Equal(bare, Assembly.Load("BareNamed").Location);
            Assert.Throws<FileNotFoundException>(() => Assembly.Load("NoSuchDll"));
        }
    }

    [Fact]
    public void ResolvesInteropFromPublicAssemblies()
    {
        EmitDll("Autodesk.Inventor.Interop");
        var path = EmitDll("Autodesk.Inventor.Interop", "Public Assemblies");
        using (NewResolver())
        {
            // Both folders hold a DLL of this name, and the copy under Public Assemblies is the
            // expected one.
            Assert.Equal(path, Assembly.Load("Autodesk.Inventor.Interop").Location);
        }
    }

    [Fact]
    public void ResolvesNothingAfterDispose()
    {
        EmitDll("AfterDispose");
        // The resolver is disposed before any load, so the lookup below must fail just as it does
        // for an unknown name.
        NewResolver().Dispose();
        Assert.Throws<FileNotFoundException>(() => Assembly.Load("AfterDispose"));
    }
}
