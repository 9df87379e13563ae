/// <summary>
/// 数学工具
/// </summary>
public static class BMath
{
    /// <summary>
    /// 过两点 (x1, y1)、(x2, y2) 的直线 y = k * x + b
    /// </summary>
    public class KB
    {
        public float k;
        public float b;

        public KB(float x1, float y1, float x2, float y2)
        {
            k = (y2 - y1) / (x2 - x1);
            b = y1 - k * x1;
        }
    }
}
