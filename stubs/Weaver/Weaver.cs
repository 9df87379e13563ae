// Stand-in for UNet's weaver: a step after the game's build that rewrites Assembly-CSharp so that a [Command] called on
// a client runs on the server's copy of the object, and a [ClientRpc] called on the server runs on every client's copy.
// Each such method gets a first step that hands its name and arguments to NetworkBehaviour.CallCommand / CallClientRpc,
// which send the call over the network and answer whether the body runs here. A method already woven is left alone, so
// weaving a woven assembly changes nothing.
using System;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

public static class Weaver
{
    const string Networking = "UnityEngine.Networking.";

    public static int Main(string[] args)
    {
        string path = args[0];
        bool symbols = File.Exists(Path.ChangeExtension(path, ".pdb"));
        using (AssemblyDefinition assembly = AssemblyDefinition.ReadAssembly(path, new ReaderParameters { ReadWrite = true, ReadSymbols = symbols }))
        {
            ModuleDefinition module = assembly.MainModule;
            int woven = 0;
            foreach (MethodDefinition method in module.GetTypes().SelectMany(t => t.Methods).ToArray())
            {
                string hook = method.CustomAttributes.Any(a => a.AttributeType.FullName == Networking + "CommandAttribute") ? "CallCommand"
                    : method.CustomAttributes.Any(a => a.AttributeType.FullName == Networking + "ClientRpcAttribute") ? "CallClientRpc" : null;
                if (hook == null || method.Body.Instructions.Any(i => i.Operand is MethodReference && ((MethodReference)i.Operand).Name == hook))
                {
                    continue;
                }
                Weave(module, method, hook);
                woven++;
            }
            if (woven > 0)
            {
                assembly.Write(new WriterParameters { WriteSymbols = symbols });
            }
            Console.WriteLine("Weaver: " + woven + " methods woven in " + Path.GetFileName(path));
        }
        return 0;
    }

    // if (!CallX("Name", new object[] { args })) return;
    static void Weave(ModuleDefinition module, MethodDefinition method, string hook)
    {
        TypeReference behaviour = module.GetTypeReferences().First(t => t.FullName == Networking + "NetworkBehaviour");
        MethodReference call = new MethodReference(hook, module.TypeSystem.Boolean, behaviour) { HasThis = true };
        call.Parameters.Add(new ParameterDefinition(module.TypeSystem.String));
        call.Parameters.Add(new ParameterDefinition(new ArrayType(module.TypeSystem.Object)));

        ILProcessor il = method.Body.GetILProcessor();
        Instruction body = method.Body.Instructions[0];
        il.InsertBefore(body, il.Create(OpCodes.Ldarg_0));
        il.InsertBefore(body, il.Create(OpCodes.Ldstr, method.Name));
        il.InsertBefore(body, il.Create(OpCodes.Ldc_I4, method.Parameters.Count));
        il.InsertBefore(body, il.Create(OpCodes.Newarr, module.TypeSystem.Object));
        foreach (ParameterDefinition parameter in method.Parameters)
        {
            il.InsertBefore(body, il.Create(OpCodes.Dup));
            il.InsertBefore(body, il.Create(OpCodes.Ldc_I4, parameter.Index));
            il.InsertBefore(body, il.Create(OpCodes.Ldarg, parameter));
            if (parameter.ParameterType.IsValueType || parameter.ParameterType.IsPrimitive)
            {
                il.InsertBefore(body, il.Create(OpCodes.Box, parameter.ParameterType));
            }
            il.InsertBefore(body, il.Create(OpCodes.Stelem_Ref));
        }
        il.InsertBefore(body, il.Create(OpCodes.Call, call));
        il.InsertBefore(body, il.Create(OpCodes.Brtrue, body));
        il.InsertBefore(body, il.Create(OpCodes.Ret));
    }
}
