// Tests only: reaches the game's own methods behind the card-activation check (the state that check leads to), which
// no player input can. The Player program is the start with this one line more, for tests with players in child processes.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Behind
{
    // A game method reached by a member path from a type (its statics) or its live component, e.g.
    // "call Global Instance.currRoom.battleClient.SendReady": for tests, the state behind the card-activation check.
    public static void Call(string type, string path, string[] args)
    {
        const BindingFlags all = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        var t = Example.Scenes.Find(type);
        object o = null;
        var parts = path.Split('.');
        foreach (var name in parts.Take(parts.Length - 1))
        {
            var f = t.GetField(name, all);
            var p = t.GetProperty(name, all);
            bool isStatic = f != null ? f.IsStatic : p.GetGetMethod(true).IsStatic;
            if (!isStatic && o == null) o = Live(type);
            o = f != null ? f.GetValue(isStatic ? null : o) : p.GetValue(isStatic ? null : o, null);
            t = o.GetType();
        }
        var m = t.GetMethods(all).First(x => x.Name == parts.Last() && x.GetParameters().Length == args.Length);
        if (!m.IsStatic && o == null) o = Live(type);
        try { m.Invoke(m.IsStatic ? null : o, m.GetParameters().Select((q, i) => Convert.ChangeType(args[i], q.ParameterType)).ToArray()); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    static Component Live(string type)
    {
        var t = Example.Scenes.Find(type);
        return Object.FindObjectsOfType<Component>().First(x => t.IsInstanceOfType(x) && x.gameObject.activeInHierarchy);
    }

    // "call <Type> <member.path> [args]", else a line of the start's input.
    public static void Do(string line)
    {
        var w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length > 2 && w[0] == "call") Call(w[1], w[2], w.Skip(3).ToArray());
        else Example.Program.Do(line);
    }
}
