// 功能：
// #实现了 3D主角的 动画状态机，以及简单的控制机制

using UnityEngine;

/// <summary>
/// 角色控制器，分为闲置、干预状态。
/// 默认干预状态为干预动作停止时恢复。
/// </summary>
public class ThirdPersonController : MonoBehaviour
{
    /// <summary>
    /// 按键枚举 MKeyCode
    /// </summary>
    public enum MKeyCode
    {
        /// <summary>
        /// None maps to KeyCode.None in GetKeyCode, so an action set to None can only be triggered
        /// by the mouse flag.
        /// </summary>
        None,           // 无
        Q, W, E, R, T, Y, U, I, O, P,
        A, S, D, F, G, H, J, K, L,
        Z, X, C, V, B, N, M,
        /// <summary>
        /// Num0 to Num9 map to the keypad keys, not the number row above the letters.
        /// </summary>
        Num0, Num1, Num2, Num3, Num4, Num5, Num6, Num7, Num8, Num9
    }

    /// <summary>
    /// 动画组件（如果未设定，容错处理时会在自身上查找动画组件）
    /// </summary>
	public Animator animator;
    /// <summary>
    /// 目标摄像机（无摄像机对象时也可动画）
    /// </summary>
	public Transform 摄影机;
    /// <summary>
    /// 摄像机相对于动画主角的距离
    /// </summary>
	public float 摄影机距离 = 5f;
    /// <summary>
    /// 摄像机相对于动画主角的高度
    /// </summary>
	public float 摄影机高度 = 3f;
    /// <summary>
    /// 动画控制器各种干预动作
    /// </summary>
	public AnimOthers[] 其他;
    /// <summary>
    /// 闲置动作
    /// </summary>
    public AnimIdle 闲置;

    /// <summary>
    /// 干预状态数
    /// </summary>
	private int stateCount;

    /// <summary>
    /// 干预的状态数组
    /// </summary>
	private State[] states;

    /// <summary>
    /// 前一个状态
    /// </summary>
	private State previousState;

    /// <summary>
    /// 当前状态
    /// </summary>
	private State currState;

    /// <summary>
    /// 干预动作或状态基类
    /// </summary>
	private class State
	{
		/// <summary>
		/// anima is assigned right after construction in Awake, and Update and Enter read it
		/// without a null check.
		/// </summary>
		public AnimOthers anima;
		private ThirdPersonController controller;
		
		public State(ThirdPersonController controller)
		{
			this.controller = controller;
		}
		
		public void Update()
		{
            //控制方位速度
            controller.trans.Translate(new Vector3(anima.右速度 - anima.左速度, 0f, anima.前速度 - anima.后速度) * Time.deltaTime);
            //根据指定触发按键抬起，恢复到前一个状态（默认动画）
			if ((anima.鼠标) && Input.GetMouseButtonUp(0))
			{
				// The same release lets go of a previous mouse action too, so it is forgotten.
				if (controller.previousState != null && controller.previousState.anima.鼠标)
				{
					controller.previousState = null;
				}
				// Releasing the trigger returns to previousState; when that is null, SetState
				// cross-fades back to the idle clip.
				controller.SetState(controller.previousState);
			}

			if (Input.GetKeyUp(controller.GetKeyCode(anima.键盘)))
			{
				controller.SetState(controller.previousState);
			}
		}
		
		public void Enter()
		{
            //播放动作
			if (anima.动画 == null) {
                Debug.LogError(anima.名称 + " 没有动画");
                return;
            }
			// CrossFade works by name, so the Animator needs a state whose name equals the clip
			// name.
			controller.animator.CrossFade(anima.动画.name, controller.crossTime);
		}
		
		public void Exit()
		{
		
		}
	}

    /// <summary>
    /// 干预动作（包括名称，动画，编辑按键触发干预，同时可以设置相关动画速度）
    /// </summary>
	[System.Serializable]
	public class AnimOthers
	{
        /// <summary>
        /// 干预动作名称：描述性命名，以二三字为佳
        /// </summary>
		public string 名称;
        /// <summary>
        /// 干预动作动画
        /// </summary>
		public AnimationClip 动画;
        /// <summary>
        /// 触发键：是否启用鼠标左键触发
        /// </summary>
		public bool 鼠标;
        /// <summary>
        /// 触发键：键盘触发按键
        /// </summary>
		public MKeyCode 键盘;
        /// <summary>
        /// 干预动作 前行 速度
        /// </summary>
		public float 前速度;
        /// <summary>
        /// 干预动作 后退 速度
        /// </summary>
		public float 后速度;
        /// <summary>
        /// 干预动作 左移 速度
        /// </summary>
		public float 左速度;
        /// <summary>
        /// 干预动作 右移 速度
        /// </summary>
		public float 右速度;
	}

    /// <summary>
    /// 闲置默认状态
    /// </summary>
	[System.Serializable]
    public class AnimIdle
    {
        public AnimationClip 动画;
    }

    /// <summary>
    /// 3D演示对象
    /// </summary>
	private Transform trans;
    /// <summary>
    /// 保持的Y轴角度
    /// </summary>
	private float angleY;
    /// <summary>
    /// 摄影机引导点
    /// </summary>
	private Transform cameraGuid;
    /// <summary>
    /// 默认更改动作渐变切换时间
    /// </summary>
	private float crossTime = 0.2f;

    /// <summary>
    /// 初始化，打开时调用
    /// </summary>
	private void Awake()
	{
        //保存3D对象容器
		trans = transform;

		//贴上动画容错
		if (!animator) {
			animator = GetComponent<Animator>();
		}

		//贴上新建作为镜头视图的容器
		cameraGuid = new GameObject("CameraGuid").transform;
		// Parenting the guide to the character lets LateUpdate set a local offset that follows the
		// character's position and facing.
		cameraGuid.SetParent(trans);

		//注册自定义动作
		stateCount = 其他.Length;
		// One State per configured action, in the same order as 其他; an empty array leaves only the
		// idle animation.
		states = new State[stateCount];

        //注册自定义动作
		for (int i = 0; i < stateCount; i++) {
			states[i] = new State(this);
			states[i].anima = 其他[i];
		}

	}


    /// <summary>
    /// 起始一次，控制器方向
    /// </summary>
	void Start()
	{
		if (闲置.动画 == null) {
			Debug.LogError("没有 Idle 状态");
		}
		// Yaw is captured once, and Update rewrites the rotation every frame, so pitch and roll
		// stay zero and yaw stays fixed.
		angleY = trans.eulerAngles.y;
	}

    /// <summary>
    /// 主逻辑
    /// </summary>
	void Update()
	{
		//keep angle Y
		trans.eulerAngles = new Vector3(0f, angleY, 0f);

		// The current state runs before the trigger checks, so a release seen this frame reverts
		// before any new press is processed.
		if (currState != null) {
			currState.Update();
		}

        /////////////////////////////////////////////
        //// 状态间切换
        /////////////////////////////////////////////

        //根据干预动作，是否执行动作触发
		for (int i = 0; i < stateCount; i++) {
			State state = states[i];
			// Every action with the mouse flag is entered in turn on a left click, so the last
			// such entry in the array wins.
			if (state.anima.鼠标 && Input.GetMouseButtonDown(0)) {
				SetState(state);
			}
			if (Input.GetKeyDown(GetKeyCode(state.anima.键盘))) {
				SetState(state);
			}
		}

        //根据干预动作，是否已释放动作
		for (int i = 0; i < stateCount; i++) {
			State state = states[i];
			// If the released action is the one remembered as previous, forget it so a later
			// release does not return to it.
			if (state.anima.鼠标 && Input.GetMouseButtonUp(0) && state == previousState) {				
                previousState = null;
			}

			if (Input.GetKeyUp(GetKeyCode(state.anima.键盘)) && state == previousState) {
				previousState = null;
			}
		}

	}

    /// <summary>
    /// 取消前一个动作
    /// </summary>
	void CancelPreviousState()
	{
	}

    /// <summary>
    /// 落后更新，镜头对焦主角
    /// </summary>
	void LateUpdate()
	{
		if (摄影机) {
			cameraGuid.localPosition = new Vector3(0f, 摄影机高度, -摄影机距离);
			// Closes 2 × deltaTime of the remaining gap each frame, about 3.3% at 60 fps, so the
			// camera eases toward the guide.
			摄影机.position += (cameraGuid.position - 摄影机.position) * Time.deltaTime * 2f;
			摄影机.LookAt(trans);
		}
	}

    /// <summary>
    /// 切换干预动作
    /// </summary>
    /// <param name="state">去往目标状态</param>
	private void SetState(State state)
	{
		// Previous is the state being left, so a release returns to whatever was active before
		// this press.
		previousState = currState;
		if (currState != null) {
			currState.Exit();
		}

		currState = state;

		if (currState != null) {
			currState.Enter();
		}
        else//切换到空，及退回至闲置动作
        {
            // Needs 闲置.动画 to be set; Start only logs when it is missing.
            animator.CrossFade(闲置.动画.name, crossTime);
        }
	}

    /// <summary>
    /// 获取 键盘码
    /// </summary>
    /// <param name="code">枚举数值</param>
    /// <returns>对应的键盘码</returns>
	private KeyCode GetKeyCode(MKeyCode code)
	{
		switch (code) {
		case MKeyCode.Q:
			return KeyCode.Q;
		case MKeyCode.W:
			return KeyCode.W;
		case MKeyCode.E:
			return KeyCode.E;
		case MKeyCode.R:
			return KeyCode.R;
		case MKeyCode.T:
			return KeyCode.T;
		case MKeyCode.Y:
			return KeyCode.Y;
		case MKeyCode.U:
			return KeyCode.U;
		case MKeyCode.I:
			return KeyCode.I;
		case MKeyCode.O:
			return KeyCode.O;
		case MKeyCode.P:
			return KeyCode.P;
		case MKeyCode.A:
			return KeyCode.A;
		case MKeyCode.S:
			return KeyCode.S;
		case MKeyCode.D:
			return KeyCode.D;
		case MKeyCode.F:
			return KeyCode.F;
		case MKeyCode.G:
			return KeyCode.G;
		case MKeyCode.H:
			return KeyCode.H;
		case MKeyCode.J:
			return KeyCode.J;
		case MKeyCode.K:
			return KeyCode.K;
		case MKeyCode.L:
			return KeyCode.L;
		case MKeyCode.Z:
			return KeyCode.Z;
		case MKeyCode.X:
			return KeyCode.X;
		case MKeyCode.C:
			return KeyCode.C;
		case MKeyCode.V:
			return KeyCode.V;
		case MKeyCode.B:
			return KeyCode.B;
		case MKeyCode.N:
			return KeyCode.N;
		case MKeyCode.M:
			return KeyCode.M;
		case MKeyCode.Num0:
			return KeyCode.Keypad0;
		case MKeyCode.Num1:
			return KeyCode.Keypad1;
		case MKeyCode.Num2:
			return KeyCode.Keypad2;
		case MKeyCode.Num3:
			return KeyCode.Keypad3;
		case MKeyCode.Num4:
			return KeyCode.Keypad4;
		case MKeyCode.Num5:
			return KeyCode.Keypad5;
		case MKeyCode.Num6:
			return KeyCode.Keypad6;
		case MKeyCode.Num7:
			return KeyCode.Keypad7;
		case MKeyCode.Num8:
			return KeyCode.Keypad8;
		case MKeyCode.Num9:
			return KeyCode.Keypad9;
		}

		// MKeyCode.None falls through to here.
		return KeyCode.None;
	}
}
