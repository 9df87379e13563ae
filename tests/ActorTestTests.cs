// Jobs of the ActorTest scene: a host, fighters from their prefabs, skills 2001-2021 run to their finish, buffs and hits.
using System;
using System.Linq;
using System.Reflection;
using Room;
using SolreTor;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class ActorTestTests
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static object Get(object o, string name)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(o);
            var p = t.GetProperty(name, Any | BindingFlags.DeclaredOnly);
            if (p != null) return p.GetValue(o);
        }
        throw new ArgumentException(name);
    }

    static object Call(object o, string name, params object[] args)
    {
        return o.GetType().GetMethods(Any).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(o, args);
    }

    static string Text(string path) { return GameObject.Find("ActorTest/" + path).GetComponent<UnityEngine.UI.Text>().text; }

    // The host made, an enemy fighter as a joiner's appears on the host (no authority here; its properties arrive synced,
    // team 1), then the host's own fighter by a right click.
    static MyActor[] Fight(string mine, string enemy)
    {
        Host.Boot("ActorTest");
        BUNetManager.Instance.port = 0;
        Host.Do("press ActorTest CreateRoom", "wait 0.1");
        var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Actor/" + enemy));
        NetworkServer.AddPlayerForConnection(new NetworkConnection(), go, 0);
        Host.Do("wait 0.1");
        var they = go.GetComponent<MyActor>();
        var p = (ActorProperties.Properties)Get(they.GetComponent<MyActorProperties>(), "properties");
        p.team = 1;
        Call(Get(they.GetComponent<MyActorNetwork>(), "propertiesList"), "Insert", 0, p);
        Host.Do("set ActorTest actorId " + mine, "click 1 1 1", "wait 0.2");
        var me = (MyActor)typeof(SolreTor.Actor).GetProperty("MyCtrlActor").GetValue(null);
        Assert.NotSame(they, me);
        return new[] { me, they };
    }

    static void Exit() { Host.Do("press ActorTest Exit"); }

    [Theory]
    [InlineData("2001")] [InlineData("2002")] [InlineData("2003")] [InlineData("2004")] [InlineData("2005")]
    [InlineData("2006")] [InlineData("2007")] [InlineData("2008")] [InlineData("2009")] [InlineData("2010")]
    [InlineData("2011")] [InlineData("2012")] [InlineData("2013")] [InlineData("2014")] [InlineData("2015")]
    [InlineData("2016")] [InlineData("2017")] [InlineData("2018")] [InlineData("2019")] [InlineData("2020")] [InlineData("2021")]
    public void EverySkillReachesItsFinish(string skillId)
    {
        foreach (var ids in new[] { new[] { "1001", "1003" }, new[] { "1007", "1010" }, new[] { "1010", "1018" }, new[] { "1005", "1014" }, new[] { "1006", "1016" }, new[] { "1014", "1008" } })
        {
            var f = Fight(ids[0], ids[1]);
            try
            {
                bool finished = false;
                Delegate d = p => finished = true;
                EventManager.AddEventListener(EventNames.OnSkillFinish, d);
                Host.Do("set ActorTest skillId " + skillId, "press ActorTest Attack");
                Assert.True(Host.Until(() => finished, 20), ids[0] + " " + skillId);
                EventManager.RemoveEventListener(EventNames.OnSkillFinish, d);
                Console.WriteLine(skillId + " " + ids[0] + ": me " + Text("localPlayer/SliderHP/Text") + " enemy " + Text("remotePlayer/SliderHP/Text"));
            }
            finally { Exit(); }
        }
    }
}
public class ActorTestScratch
{
    [Fact]
    public void Ghost()
    {
        var m = typeof(ActorTestTests).GetMethod("Fight", BindingFlags.NonPublic | BindingFlags.Static);
        var f = (MyActor[])m.Invoke(null, new object[] { "1001", "1003" });
        Host.Do("set ActorTest skillId 2018", "press ActorTest Attack", "wait 3");
        Console.WriteLine("buffs " + string.Join(",", ((System.Collections.IList)typeof(SolreTor.Actor).GetField("buffs", BindingFlags.NonPublic|BindingFlags.Instance).GetValue(f[0])).Cast<object>()));
        Host.Do("press ActorTest Exit", "wait 0.5", "screen");
        Console.WriteLine(Host.Screen());
        f = (MyActor[])m.Invoke(null, new object[] { "1001", "1003" });
        Host.Do("set ActorTest skillId 2001", "press ActorTest Attack", "wait 3");
        Console.WriteLine(Host.Screen());
        Host.Do("press ActorTest Exit");
    }
}
