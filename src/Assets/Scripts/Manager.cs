/*
 * Drives a turn: it reads a swipe, maps its angle to a slide direction and asks Calculate to
 * slide. Once every tile animation has finished, it plays a sound, stores an undo step, spawns
 * tiles, saves and checks for game over. Coordination runs through static flags: Mobile.SetTarget
 * raises AgreeCreate and MovingCount, arrivals lower MovingCount and raise isCreate at zero, and
 * OnSettlement consumes both. The class also starts or restores the game after a short delay,
 * resets it, applies undo, and animates the board between 0 and 30 degrees while keeping the
 * numbers upright.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public partial class Manager : MonoBehaviour
{
    public static Manager Get;

    /// <summary>
    /// Number of cells; records built from it hold one extra slot, index 19, for the score.
    /// </summary>
    public const int Count = 19;
    public static Transform Root;
    public static bool AgreeCreate;//进行了移动才可生成

    private Vector2 downPoint;//按下点
    private bool isMoved;//屏幕检测移动只处理一次指令

    private bool agreeInput = true;//直接判断不会响应 需要这个中间变量
    //输入范围
    private Vector2 up, down, left, right;
    //正处于移动中个数
    public static int MovingCount;
    /// <summary>
    /// Raised by the tile whose arrival brings MovingCount, counted up in Mobile.SetTarget, back to
    /// zero. OnSettlement acts only when this and AgreeCreate are both set.
    /// </summary>
    public static bool isCreate;//能够创建新图块时
    //音频资源
    public AudioClip combineAudio, unCombineAudio;
    public AudioSource source;
    /// <summary>
    /// Raised by any merge during a slide; it picks the merge sound and is cleared after playing.
    /// </summary>
    public static bool isCombine;
    //执行创建
    private void Awake()
    {
        Get = this;
        Root = GameObject.Find("View/HexagonParent").transform;

        var range = GameObject.Find("View/InputRange").transform;
        up = range.Find("Up").transform.position;
        down = range.Find("Down").transform.position;
        left = range.Find("Left").transform.position;
        right = range.Find("Right").transform.position;

        up = Camera.main.WorldToScreenPoint(up);
        down = Camera.main.WorldToScreenPoint(down);
        left = Camera.main.WorldToScreenPoint(left);
        right = Camera.main.WorldToScreenPoint(right);

        source = GetComponent<AudioSource>();
        View = GameObject.Find("View").transform;
    }
    private void Start()
    {
        StartCoroutine(GameStart());
    }
    private void Update()
    {
        if (UiManager.Get.isOpenMenu)
        {
            agreeInput = false;
            return;
        }
        //获取输入
        TouchInput();
    }
    private void FixedUpdate()
    {
        ViewRotate();
    }
    private void TouchInput()
    {

        // Accumulates the first finger's motion. Once it passes 50 pixels from the start, one
        // slide runs, and isMoved blocks further slides until all fingers lift, which also resets
        // the sum.
        if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Moved)
        {
            if (!isMoved)
            {
                downPoint += Input.GetTouch(0).deltaPosition;
                //用勾股定理 优化速度 
                float width = Mathf.Abs(downPoint.x);
                float height = Mathf.Abs(downPoint.y);
                if (Mathf.Sqrt(width * width + height * height) > 50f)
                {
                    // Snapshot taken before the slide changes the values; OnSettlement pushes it
                    // later as the undo step.
                    WithdrawTag.Get.AddTempRecord();
                    bool flag;//flag为移动方向
                    Calculate.AllWay(CalAngle(Vector2.zero, downPoint, out flag), flag);
                    isMoved = true;
                }
            }
        }
        else if (Input.touchCount == 0)
        {
            downPoint = Vector2.zero;
            isMoved = false;
        }
        // Called every frame, so spawning waits until the last tile animation has set isCreate.
        OnSettlement();
    }
    private void MouseInput()
    {
        if (Input.GetMouseButtonDown(0))
        {
            downPoint = Input.mousePosition;
            agreeInput = true;
        }
        else if (agreeInput && Input.GetMouseButtonUp(0))
        {
            Vector2 upPoint = Input.mousePosition;
            if (!IsInRange(upPoint))
            {
                return;
            }
            Vector2 offset = new Vector2(upPoint.x - downPoint.x, upPoint.y - downPoint.y);
            //距离检测
            if (Mathf.Sqrt(offset.x * offset.x + offset.y * offset.y) < 100f)
            {
                return;
            }
            WithdrawTag.Get.AddTempRecord();
            bool flag;//flag为移动方向
            Calculate.AllWay(CalAngle(downPoint, upPoint, out flag), flag);
        }
        //处理结算
        OnSettlement();
    }
    //处理信号的结算
    private void OnSettlement()
    {
        // AgreeCreate shows the slide moved something, and isCreate shows the animations are done;
        // a swipe that moves nothing spawns no tile.
        if (AgreeCreate && isCreate)
        {
            if (isCombine)
            {
                source.clip = combineAudio;
            }
            else
            {
                source.clip = unCombineAudio;
            }
            source.Play();
            isCombine = false;
            //生成界面会闪，尝试控制只在球正确移动时生成
            WithdrawTag.Get.AddRecord();
            // The undo step pushed just before holds the board from before the swipe; Create then
            // clears AgreeCreate, so this block runs once per move.
            Calculate.Create();
            Record.record.GameSave();
            isCreate = false;
            JudgeGameOver();
        }
    }
    //计算向量
    private Calculate.Direction CalAngle(Vector2 down, Vector2 up, out bool flag)
    {
        // Drag angle in degrees from atan2, -180 to 180, minus the board's rotation so the sectors
        // follow the board. The upper half maps to the three directions with flag true, and the
        // lower half to the same directions reversed. At rotation 0, a drag to the right is 0,
        // RightUp toward the head, and a drag down is -90, Up toward the tail. At rotation 30, a
        // drag to the right becomes -30, LeftUp toward the tail.
        float angle = Mathf.Atan2(up.y - down.y, up.x - down.x) / Mathf.PI * 180;
        angle -= Euler;
        if (angle < -180)
        {
            angle += 360;
        }
        //右上有超过180部分,左上和右下会增大误差，都小于180或都大于180则正常

        if (angle >= 0 && angle < 60)
        {
            flag = true;
            return Calculate.Direction.RightUp;
        }
        if (angle >= 60 && angle < 120)
        {
            flag = true;
            return Calculate.Direction.Up;
        }
        if (angle >= 120 && angle < 180)
        {
            flag = true;
            return Calculate.Direction.LeftUp;
        }
        //偏移到180-360  下部分则相反 0-180
        if (angle >= -60 && angle < 0)
        {
            flag = false;
            return Calculate.Direction.LeftUp;
        }
        if (angle >= -120 && angle < -60)
        {
            flag = false;
            return Calculate.Direction.Up;
        }

        // The remaining angles, below -120 or exactly 180, slide RightUp toward the tail.
        flag = false;
        return Calculate.Direction.RightUp;
    }
    //是否在范围内
    private bool IsInRange(Vector2 input)
    {
        return input.x > left.x && input.x < right.x && input.y < up.y && input.y > down.y;
    }
    //游戏开始方法
    public IEnumerator GameStart()//初始化有顺序性，所以用这个方法
    {
        //循环释放
        yield return new WaitForSeconds(0.05f);
        // When the coroutine resumes, other components' Start methods have run, including
        // MobileParent filling Bottoms, which tile creation needs. A saved board is restored only
        // when Record reports at least four tiles; otherwise a new game spawns tiles.
        if (Record.record.IsExist())
        {
            Read();
            JudgeGameOver();
        }
        else
        {
            Calculate.Create();
        }
    }
    //游戏回想
    public void Withdraw()
    {
        // Undo waits until no tile is moving; a null record, when nothing is stored, leaves the
        // board and tiles unchanged.
        if (MovingCount == 0)
        {
            int[] record = WithdrawTag.Get.ReadRecord();
            Calculate.Withdraw(record);
            MobileParent.Get.Withdraw(record);
            if (UiManager.Get.isOverResetMove)
            {
                UiManager.Get.isOverResetMove = false;
            }
        }
    }

    //读取游戏记录并还原
    private void Read()
    {
        //读取
        int[] record = Record.record.Read();
        //应用数据
        Calculate.Withdraw(record);
        //生成对应图块
        MobileParent.Get.Withdraw(record);
    }
    //判断是否结束
    private void JudgeGameOver()
    {
        if (Calculate.IsGameOver())
        {
            UiManager.Get.GameOver();
        }
    }

    //重新开始：清空图块、分数和回退记录
    public void GameReset()
    {
        // All cells -1 and a score entry of 0 clear the board and set the score to 0.
        int[] record = new int[20];
        for (int i = 0; i < Count; i++)
        {
            record[i] = -1;
        }
        Calculate.Withdraw(record);
        MobileParent.Get.Withdraw(record);
        WithdrawTag.Get.Reset();
        Calculate.Create();
        Record.record.GameSave();
    }
    //旋转棋盘到dir对应角度，数字保持正向
    private void ViewRotate()
    {
        // Euler is read every step because CalAngle subtracts it from swipe angles. While
        // rotating, it moves toward 0 or 30 degrees, chosen by Record.dir, at 85 degrees per
        // second. Each tile's number turns the opposite way so it stays upright, and rotation
        // stops once the target is reached exactly.
        Euler = View.localEulerAngles.z;
        if (isViewRotate)
        {
            float target = Record.record.dir == 0 ? 0 : 30;
            Euler = Mathf.MoveTowards(Euler, target, rotateSpeed * Time.deltaTime);
            View.localEulerAngles = new Vector3(0, 0, Euler);
            for (int i = 0; i < Root.childCount; i++)
            {
                Mobile mobile = Root.GetChild(i).GetComponent<Mobile>();
                if (mobile != null)
                {
                    mobile.number.transform.localEulerAngles = new Vector3(0, 0, -Euler);
                }
            }
            isViewRotate = Euler != target;
        }
    }

    public Transform View;
    public bool isViewRotate;
    const float rotateSpeed = 85;//85
    public float Euler;
}
