/*
 * Owns the tile objects. Mobiles maps each cell index to the tile shown there or null, and Bottoms
 * holds each cell's anchor, found by name under Manager.Root. The sprite and color tables are
 * indexed by level. Create spawns one tile, and Withdraw destroys all tiles and respawns them from
 * a record.
 */
using UnityEngine;

public class MobileParent : MonoBehaviour
{
    //单例
    public static MobileParent Get;
    //移动部分
    public GameObject Prefab;
    public float positionSpeed = 50f, scaleSpeed = 1f, appearScaleSpeed = 15f;
    public Mobile[] Mobiles = new Mobile[Manager.Count];

    public Sprite[] NumberSprites = new Sprite[Manager.Count + 1];
    public Color[] Colors = new Color[Manager.Count + 1];
    private void Awake()
    {
        Get = this;
        Prefab = Resources.Load("Prefab/Mobile") as GameObject;
        for (int i = 0; i < Manager.Count + 1; i++)
        {
            // Sprites are loaded by level, 0 to 19.
            NumberSprites[i] = Resources.Load(string.Format("Image/number/{0}", i), typeof(Sprite)) as Sprite;
        }
    }
    private void Start()
    {
        for (int i = 0; i < Manager.Count; i++)
        {
            //获取控制点
            Bottoms[i] = Manager.Root.Find(string.Format("{0}", i));
        }
    }
    public void Create(int index, int level = 0)
    {
        GameObject temp = Instantiate(Prefab);
        //初始化
        temp.transform.SetParent(Manager.Root, false);

        // Starting at scale zero lets Mobile.Appear grow the tile in.
        temp.transform.localScale = Vector3.zero;//生成缩放的出现效果
        //改变位置
        temp.transform.position = Bottoms[index].transform.position;
        Mobiles[index] = temp.GetComponent<Mobile>();
        Mobiles[index].Ini(index, level);
        // Counter-rotates the number by the board's current angle so it reads upright.
        Mobiles[index].number.transform.localEulerAngles = new Vector3(0, 0, -Manager.Get.View.localEulerAngles.z);
    }
    public Transform[] Bottoms = new Transform[Manager.Count];
    //按记录重建图块
    public void Withdraw(int[] record)
    {
        if (record == null)
        {
            return;
        }
        for (int i = 0; i < Manager.Count; i++)
        {
            if (Mobiles[i] != null)
            {
                Destroy(Mobiles[i].gameObject);
                Mobiles[i] = null;
            }
            // Record entries are levels, so they pass straight to Create; -1 leaves the cell
            // empty.
            if (record[i] > -1)
            {
                Create(i, record[i]);
            }
        }
    }
}
