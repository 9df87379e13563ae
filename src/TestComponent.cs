using UnityEngine;

/// <summary>
/// 测试组件，被 NonMonoBehaviour 按名字取得
/// </summary>
public class TestComponent : MonoBehaviour
{
    public void Test(string message)
    {
        Debug.Log(message);
    }
}
