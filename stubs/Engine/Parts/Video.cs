// Stand-in for Unity's UnityEngine.Video namespace; the game only imports it, so one inert type makes it exist.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
    }
}
