/*
 * Persists game state and settings in PlayerPrefs: one key per cell named by its index, plus
 * score, top score, volume and board direction. Awake writes defaults for missing settings, and
 * Start finds the UI and shows the stored values. GameSave writes the record from
 * Calculate.GetRecord and raises the top score. Read returns a record in the same 20-entry format
 * for Manager to apply.
 */
using UnityEngine;
using UnityEngine.UI;

public class Record : MonoBehaviour
{
    public static Record record;

    public string[] saveNumberKeys = new string[Manager.Count];
    const string score = "Score";
    const string topScore = "Top";
    Text topText;
    int topNum;
    //音量控制
    const string sound = "Sound";
    Slider soundSlider;
    //横屏竖屏控制
    const string direction = "Direction";
    GameObject horizontal, vertical;
    public int dir;
    //用0-1对应
    private void Awake()
    {
        record = this;
        for (int i = 0; i < Manager.Count; i++)
        {
            saveNumberKeys[i] = string.Format("{0}", i);
        }
        // Saves to disk only if a default had to be written.
        bool flag = false;
        if (!PlayerPrefs.HasKey(topScore))
        {
            //保存和现在的分一样
            PlayerPrefs.SetInt(topScore, Calculate.Score);
            flag = true;
        }
        if (!PlayerPrefs.HasKey(sound))
        {
            PlayerPrefs.SetFloat(sound, 1);
            flag |= true;
        }
        if (!PlayerPrefs.HasKey(direction))
        {
            PlayerPrefs.SetInt(direction, 0);//0horizontal/1vertical
            flag |= true;
        }
        if (flag)
        {
            PlayerPrefs.Save();
        }
    }
    private void Start()
    {
        topText = GameObject.Find("Canvas/Top").GetComponent<Text>();
        soundSlider = GameObject.Find("Canvas/Menu/Sound/Slider").GetComponent<Slider>();
        horizontal = GameObject.Find("Canvas/Menu/Direction/Horizontal");
        vertical = GameObject.Find("Canvas/Menu/Direction/Vertical");

        ReadUI();
    }
    public bool IsExist()
    {
        // Counts stored occupied cells and returns true on finding the fourth; a save with three
        // tiles or fewer counts as none, and a new game starts.
        int count = 0;//必须三个以上才读取
        for (int i = 0; i < Manager.Count; i++)
        {
            if (PlayerPrefs.HasKey(saveNumberKeys[i]))
            {
                if (PlayerPrefs.GetInt(saveNumberKeys[i]) > -1)
                {
                    if (count == 3)
                    {
                        return true;
                    }
                    count++;
                }
            }
        }
        return false;
    }

    public void SettingsSave()
    {
        // Volume applies at once; the direction was already applied by ChangeDirection and is only
        // written here.
        PlayerPrefs.SetFloat(sound, soundSlider.value);
        Manager.Get.source.volume = soundSlider.value;
        //先保存着，全写入再说
        PlayerPrefs.SetInt(direction, dir);

        PlayerPrefs.Save();
    }

    //保存局面、分数和最高分
    public void GameSave()
    {
        int[] temp = Calculate.GetRecord();
        for (int i = 0; i < Manager.Count; i++)
        {
            PlayerPrefs.SetInt(saveNumberKeys[i], temp[i]);
        }
        PlayerPrefs.SetInt(score, temp[19]);
        // Only a higher score replaces the stored top score and its text.
        if (temp[19] > topNum)
        {
            topNum = temp[19];
            PlayerPrefs.SetInt(topScore, topNum);
            topText.text = topNum.ToString();
        }
        PlayerPrefs.Save();
    }

    //读取到temp数组中
    public int[] Read()
    {
        // Entries keep the GetRecord encoding, so the result goes straight to Calculate.Withdraw
        // and MobileParent.Withdraw.
        int[] temp = new int[20];
        for (int i = 0; i < Manager.Count; i++)
        {
            temp[i] = PlayerPrefs.GetInt(saveNumberKeys[i]);
        }
        temp[19] = PlayerPrefs.GetInt(score);
        return temp;
    }
    private void ReadUI()
    {
        //从PlayerPrefs直接读取
        topNum = PlayerPrefs.GetInt(topScore);
        topText.text = topNum.ToString();
        soundSlider.value = PlayerPrefs.GetFloat(sound);
        Manager.Get.source.volume = soundSlider.value;
        dir = PlayerPrefs.GetInt(direction);
        // dir 0 gives the vertical button the highlight color and horizontal grey. dir 1 swaps the
        // colors and sets the board to 30 degrees at once, without the animated rotation.
        if (dir == 0)
        {
            vertical.GetComponent<Image>().color = new Color(95f / 255, 250f / 255, 239f / 255);
            horizontal.GetComponent<Image>().color = new Color(168 / 255f, 168f / 255, 168 / 255f);
        }
        else
        {
            vertical.GetComponent<Image>().color = new Color(168 / 255f, 168f / 255, 168 / 255f);
            horizontal.GetComponent<Image>().color = new Color(95f / 255, 250f / 255, 239f / 255);
            Manager.Get.View.localEulerAngles = new Vector3(0, 0, 30);
        }
    }

    public void ChangeDirection(bool flag)
    {
        // flag true selects dir 0, and nothing happens when it already matches. A change starts
        // Manager's animated rotation and is stored only by SettingsSave.
        if ((dir == 0) != flag)
        {
            if (flag)
            {
                vertical.GetComponent<Image>().color = new Color(95f / 255, 250f / 255, 239f / 255);
                horizontal.GetComponent<Image>().color = new Color(168 / 255f, 168f / 255, 168 / 255f);
                dir = 0;
            }
            else
            {
                vertical.GetComponent<Image>().color = new Color(168 / 255f, 168f / 255, 168 / 255f);
                horizontal.GetComponent<Image>().color = new Color(95f / 255, 250f / 255, 239f / 255);
                dir = 1;
            }
            Manager.Get.isViewRotate = true;
        }
    }
}
