/*
 * Animates one tile: a pop-in scale after spawning, motion to its target cell's anchor, and a
 * bounce after levelling up. Calculate calls SetTarget during a slide. On arrival, Move updates
 * MobileParent.Mobiles and Manager's counters, and a merging tile destroys itself after levelling
 * up the tile waiting at the target. level encodes the value 2^(level+1) and indexes
 * MobileParent's sprites and colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mobile : MonoBehaviour
{
    //供移动调用
    int current;//当前位置下标
    int target;//目标位置下标


    bool isLevelUp;//是否升级
    bool isUpScaleChange;//升级后伸缩变化
    public int level;//0开始,0代表2

    public bool isAppear = true;

    bool isCombine;//是否合体

    public SpriteRenderer number;

    private void Awake()
    {
        number = transform.Find("number").GetComponent<SpriteRenderer>();
    }
    private void Start()
    {
        //根据已有数据自动设置外观
        UpdateImage();
    }

    private void FixedUpdate()
    {
        //出现缓动
        Appear();
        //移动
        Move();
        //升级缓动
        LevelUp();
        UpScaleChange();
    }

    public void Move()
    {
        if (target != current)
        {
            var pos = MobileParent.Get.Bottoms[target].transform.position;
            //控制位置
            transform.position = Vector3.MoveTowards(transform.position, pos, MobileParent.Get.positionSpeed * Time.deltaTime);
            //位置对准 需要很多次循环才会停 所以用舍入小范围解决
            if (Vector3.Distance(transform.position, pos) < 0.01f)
            {
                //移动阻滞清理
                Manager.MovingCount--;
                // The last tile to arrive lets Manager spawn new tiles.
                if (Manager.MovingCount == 0)
                {
                    Manager.isCreate = true;
                }
                //归正
                transform.position = pos;
                current = target;
                // The tile staying at target grows on its next FixedUpdate through its flag, and
                // this one is removed.
                if (isCombine)//合并
                {
                    MobileParent.Get.Mobiles[target].SetLevelUp();
                    Destroy(this.gameObject);
                }
                else
                {
                    //换到新位置
                    MobileParent.Get.Mobiles[target] = this;
                }
            }
        }
    }
    public void SetTarget(int targetIndex, bool combine = false)
    {
        // Only a real change counts as motion; a tile already at targetIndex adds nothing to
        // MovingCount or AgreeCreate.
        if (target != targetIndex)
        {
            // The old slot is freed at once; the new one is claimed only on arrival.
            MobileParent.Get.Mobiles[current] = null;//原来位置重置
            Manager.AgreeCreate = true;
            target = targetIndex;
            isCombine = combine;
            Manager.isCombine |= combine;

            Manager.MovingCount++;
        }
    }

    public void SetLevelUp()//用于控制 升级的设置在移动完成后  判断能否生成在移动前
    {
        isLevelUp = true;
    }
    void LevelUp()
    {
        if (isLevelUp)//升级后伸缩变化
        {
            level++;
            //更换外观
            UpdateImage();
            isLevelUp = false;

            isUpScaleChange = true;
            // Starts the pop at 115 percent; UpScaleChange shrinks it back to 1 at scaleSpeed.
            transform.localScale = new Vector3(1.15f, 1.15f, 1f);
        }
    }
    void UpScaleChange()
    {
        if (isUpScaleChange)//升级后伸缩变化
        {
            transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.one,
                MobileParent.Get.scaleSpeed * Time.deltaTime);
            if (Vector3.Distance(transform.localScale, Vector3.one) < 0.001f)//停止结束阶段
            {
                transform.localScale = Vector3.one;
                isUpScaleChange = false;
            }
        }
    }
    //根据已有数据更改外观
    public void UpdateImage()
    {
        number.sprite = MobileParent.Get.NumberSprites[level];
        GetComponent<SpriteRenderer>().color = MobileParent.Get.Colors[level];
    }
    public void Ini(int index, int lv = 0)//多用于设置初始化状态
    {
        // current and target are equal, so a new tile does not move.
        target = current = index;
        level = lv;
    }
    //单独判断级别，目标以及位置
    void Appear()
    {
        if (isAppear)
        {
            transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.one,
                MobileParent.Get.appearScaleSpeed * Time.deltaTime);
            if (Vector3.Distance(transform.localScale, Vector3.one) < 0.001f)
            {
                transform.localScale = Vector3.one;
                isAppear = false;
            }
        }
    }
}
