using System;
using System.IO;
using System.Reflection;

// The host's part: keep the resolver alive while assemblies are loaded.
using (new RFATranslatorAssemblyResolver())
{
    foreach (var name in args)
    {
        try
        {
            Console.WriteLine($"{name}: {Assembly.Load(name).Location}");
        }
        catch (FileNotFoundException)
        {
            Console.WriteLine($"{name}: not found");
        }
    }
}
