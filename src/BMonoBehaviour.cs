using UnityEngine;

/// <summary>
/// 子类重写 BUpdate 代替 Update，启用时每帧调用
/// </summary>
public class BMonoBehaviour : MonoBehaviour
{
    protected void Update()
    {
        BUpdate();
    }

    protected virtual void BUpdate()
    {
    }
}
