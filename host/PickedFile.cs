using System.Reflection;
using System.Reflection.Emit;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Lets the picked-file type below reach into Essentials, as a platform build of it would.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class IgnoresAccessChecksToAttribute : Attribute
    {
        public IgnoresAccessChecksToAttribute(string assemblyName) => AssemblyName = assemblyName;

        public string AssemblyName { get; }
    }
}

namespace PublicHousingApp.Host
{
    /// <summary>
    /// A file the user picked, which the app opens to read. Essentials on plain .NET has no way to
    /// open a picked file, and the hook it reads through is internal, so the type is built at run
    /// time with that hook reading the file from its path, as a phone's file provider does.
    /// </summary>
    public static class PickedFile
    {
        static readonly Lazy<Type> PickedFileType = new(Build);

        public static FileResult Create(string path) => (FileResult)Activator.CreateInstance(PickedFileType.Value, path);

        static Type Build()
        {
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PublicHousingApp.Host.PickedFiles"), AssemblyBuilderAccess.Run);
            assembly.SetCustomAttribute(new CustomAttributeBuilder(
                typeof(System.Runtime.CompilerServices.IgnoresAccessChecksToAttribute).GetConstructor(new[] { typeof(string) }),
                new object[] { typeof(FileResult).Assembly.GetName().Name }));
            var type = assembly.DefineDynamicModule("PickedFiles").DefineType("PickedFile", TypeAttributes.Public | TypeAttributes.Class, typeof(FileResult));

            var constructor = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(string) });
            var il = constructor.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Call, typeof(FileResult).GetConstructor(new[] { typeof(string) }));
            il.Emit(OpCodes.Ret);

            var baseOpen = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic);
            var open = type.DefineMethod(baseOpen.Name, MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(Task<Stream>), Type.EmptyTypes);
            il = open.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(FileBase).GetProperty(nameof(FileBase.FullPath)).GetGetMethod());
            il.Emit(OpCodes.Call, typeof(PickedFile).GetMethod(nameof(OpenRead), BindingFlags.Static | BindingFlags.Public));
            il.Emit(OpCodes.Ret);
            type.DefineMethodOverride(open, baseOpen);

            return type.CreateType();
        }

        public static Task<Stream> OpenRead(string path) => Task.FromResult<Stream>(File.OpenRead(path));
    }
}
