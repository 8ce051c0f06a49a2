/*
 * Runs the menu and the game-over panel: each slides toward its target at 4000 units per second in
 * FixedUpdate and snaps once within 10 units. It also keeps the score text, a two-press
 * confirmation for restarting, and the open-menu flag that Manager reads to ignore swipes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiManager : MonoBehaviour
{
    public static UiManager Get;

    Transform Menu;
    //移动速度
    private const float speed = 4000f;
    //起始和结束位置
    private Vector2 menuTarget;
    private Vector2 menuClosePoint;
    private Vector2 menuOpenPoint = Vector2.zero;
    public bool isOpenMenu;
    private bool isChangeMenu;

    //游戏重置确认状态 true是第二次 flase确认中
    private bool isGameReset;
    //游戏重置的文字状态
    private Text gameResetButtonText;
    private Text returnButtonText;
    //分数显示
    public Text Score;

    //左侧游戏结束and重置键
    Transform overReset;
    private Vector2 overTarget;
    private Vector2 overHidePoint;
    private Vector2 overShowPoint = new Vector2(0, -1600);
    public bool isOverResetMove;
    private bool isOver;


    private void Awake()
    {
        Get = this;
        gameResetButtonText = GameObject.Find("Canvas/Menu/Reset/Text").GetComponent<Text>();
        returnButtonText = GameObject.Find("Canvas/Menu/Return/Text").GetComponent<Text>();

        Menu = GameObject.Find("Canvas/Menu").transform;
        menuClosePoint = Menu.localPosition;

        Score = GameObject.Find("Canvas/ScoreParent/Score").GetComponent<Text>();
        overReset = GameObject.Find("Canvas/GameOverReset").transform;
        overHidePoint = overReset.localPosition;
    }
    private void FixedUpdate()
    {
        OpenMenu();
        OverResetMove();
    }
    void OpenMenu()
    {
        if (isChangeMenu)
        {
            Menu.localPosition = Vector2.MoveTowards(Menu.localPosition, menuTarget, speed * Time.deltaTime);
            if (Vector2.Distance(Menu.localPosition, menuTarget) < 10)
            {
                Menu.localPosition = menuTarget;
                isChangeMenu = false;
            }
        }
    }
    public void ChangeMenu(bool flag)
    {
        if (isOpenMenu != flag)
        {
            isChangeMenu = true;
            // The target is chosen from the state before the change: a closed menu heads to
            // menuOpenPoint, and an open one returns to where it started.
            menuTarget = isOpenMenu ? menuClosePoint : menuOpenPoint;
            isOpenMenu = flag;
        }
    }
    public void GameReset()
    {
        // The first press only relabels the buttons to confirm and cancel; the second press resets
        // the game and restores the labels.
        if (isGameReset)
        {
            gameResetButtonText.text = "重新开始";
            returnButtonText.text = "返回";
            Manager.Get.GameReset();
        }
        else
        {
            gameResetButtonText.text = "确认";
            returnButtonText.text = "取消";
        }
        isGameReset = !isGameReset;
    }
    public void Return()
    {
        // While a reset awaits confirmation, Return cancels it; otherwise it closes the menu and
        // saves the settings.
        if (isGameReset)
        {
            gameResetButtonText.text = "重新开始";
            returnButtonText.text = "返回";

            isGameReset = false;
        }
        else
        {
            ChangeMenu(false);
            Record.record.SettingsSave();
        }
    }

    //游戏结束
    public void GameOver()
    {
        isOver = true;
        isOverResetMove = true;
    }
    //游戏结束后重置
    public void OverReset()
    {
        isOver = false;
        isOverResetMove = true;
        Manager.Get.GameReset();
    }
    //游戏结束重置闸
    private void OverResetMove()
    {
        if (isOverResetMove)
        {
            // isOver picks the show or hide point, so the same slide serves both GameOver and
            // OverReset.
            overTarget = isOver ? overShowPoint : overHidePoint;
            overReset.localPosition = Vector2.MoveTowards(overReset.localPosition, overTarget,
                speed * Time.deltaTime);
            if (Vector2.Distance(overReset.localPosition, overTarget) < 10)
            {
                overReset.localPosition = overTarget;
                isOverResetMove = false;
            }
        }
    }

}
