using UnityEngine;

/// <summary>
/// 旋转行为标记组件；触摸旋转时由 TouchRotateByOneFinger 禁用
/// </summary>
public class RotateUpdate : MonoBehaviour
{
}
