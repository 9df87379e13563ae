using LitJson;

/// <summary>
/// JSON 解析与生成
/// </summary>
public static class JsonDb
{
    /// <summary>
    /// 文本解析为 JsonData，格式错误时抛出异常
    /// </summary>
    public static JsonData Parse(string json)
    {
        return JsonMapper.ToObject(json);
    }

    /// <summary>
    /// 对象（公开字段）生成 JSON 文本
    /// </summary>
    public static string Parse(object obj)
    {
        return JsonMapper.ToJson(obj);
    }

    /// <summary>
    /// 文本解析为指定类型的对象
    /// </summary>
    public static T Parse<T>(string json)
    {
        return JsonMapper.ToObject<T>(json);
    }
}
