/*
 * Holds the 19-cell board as plain integer values and runs the game rules on it: sliding and
 * merging, spawning new tiles, scoring, snapshots and the game-over check. Awake builds one
 * Hexagon per cell and three views of the same objects, one per slide direction, so a value
 * written through any view is seen by all. AllWay slides every line of one view. OneWay changes
 * the values at once and hands each tile's motion to MobileParent's Mobile objects, which animate
 * it later. GetRecord and Withdraw convert between the board and a 20-entry record that other
 * classes save and undo.
 */
using UnityEngine;

public class Calculate : MonoBehaviour
{
    /// <summary>
    /// Indexed by cell number; these same objects are shared by every line of Hexagons.
    /// </summary>
    public static Hexagon[] hexagons = new Hexagon[Manager.Count];
    //更新时只需要操作grid
    public static Hexagon[][][] Hexagons = new Hexagon[3][][];

    public static int Score;//分数
    //方向
    public enum Direction
    {
        /// <summary>
        /// Each value selects one of the three views in Hexagons; which end of a line tiles pack
        /// toward comes from a separate flag.
        /// </summary>
        Up,
        LeftUp,
        RightUp
    }
    private void Awake()
    {
        //初始化图块
        for (int i = 0; i < Manager.Count; i++)
        {
            hexagons[i] = new Hexagon(i);
        }
        //创建对象
        for (int i = 0; i < 3; i++)
        {
            // Hexagons[direction][line][position] holds five lines of 3, 4, 5, 4 and 3 cells,
            // listed in slide order. Each of the 19 cells appears exactly once per direction, and
            // cell 18 sits in the middle of every five-cell line.
            Hexagons[i] = new Hexagon[][]
                  {
                      new Hexagon[3],
                      new Hexagon[4],
                      new Hexagon[5],
                      new Hexagon[4],
                      new Hexagon[3]
                  };
        }

        //竖
        //0
        //从左至右 从上至下
        Hexagons[0][0][0] = hexagons[10];
        Hexagons[0][0][1] = hexagons[9];
        Hexagons[0][0][2] = hexagons[8];

        Hexagons[0][1][0] = hexagons[11];
        Hexagons[0][1][1] = hexagons[17];
        Hexagons[0][1][2] = hexagons[16];
        Hexagons[0][1][3] = hexagons[7];

        Hexagons[0][2][0] = hexagons[0];
        Hexagons[0][2][1] = hexagons[12];
        Hexagons[0][2][2] = hexagons[18];
        Hexagons[0][2][3] = hexagons[15];
        Hexagons[0][2][4] = hexagons[6];

        Hexagons[0][3][0] = hexagons[1];
        Hexagons[0][3][1] = hexagons[13];
        Hexagons[0][3][2] = hexagons[14];
        Hexagons[0][3][3] = hexagons[5];

        Hexagons[0][4][0] = hexagons[2];
        Hexagons[0][4][1] = hexagons[3];
        Hexagons[0][4][2] = hexagons[4];
        //1
        //从左至右 从上至下
        Hexagons[1][0][0] = hexagons[0];
        Hexagons[1][0][1] = hexagons[1];
        Hexagons[1][0][2] = hexagons[2];

        Hexagons[1][1][0] = hexagons[11];
        Hexagons[1][1][1] = hexagons[12];
        Hexagons[1][1][2] = hexagons[13];
        Hexagons[1][1][3] = hexagons[3];

        Hexagons[1][2][0] = hexagons[10];
        Hexagons[1][2][1] = hexagons[17];
        Hexagons[1][2][2] = hexagons[18];
        Hexagons[1][2][3] = hexagons[14];
        Hexagons[1][2][4] = hexagons[4];

        Hexagons[1][3][0] = hexagons[9];
        Hexagons[1][3][1] = hexagons[16];
        Hexagons[1][3][2] = hexagons[15];
        Hexagons[1][3][3] = hexagons[5];

        Hexagons[1][4][0] = hexagons[8];
        Hexagons[1][4][1] = hexagons[7];
        Hexagons[1][4][2] = hexagons[6];

        //2
        //从左至右 从上至下
        Hexagons[2][0][0] = hexagons[0];
        Hexagons[2][0][1] = hexagons[11];
        Hexagons[2][0][2] = hexagons[10];

        Hexagons[2][1][0] = hexagons[1];
        Hexagons[2][1][1] = hexagons[12];
        Hexagons[2][1][2] = hexagons[17];
        Hexagons[2][1][3] = hexagons[9];

        Hexagons[2][2][0] = hexagons[2];
        Hexagons[2][2][1] = hexagons[13];
        Hexagons[2][2][2] = hexagons[18];
        Hexagons[2][2][3] = hexagons[16];
        Hexagons[2][2][4] = hexagons[8];

        Hexagons[2][3][0] = hexagons[3];
        Hexagons[2][3][1] = hexagons[14];
        Hexagons[2][3][2] = hexagons[15];
        Hexagons[2][3][3] = hexagons[7];

        Hexagons[2][4][0] = hexagons[4];
        Hexagons[2][4][1] = hexagons[5];
        Hexagons[2][4][2] = hexagons[6];
    }

    /// <summary>
    /// Spawns tiles on random empty cells: two when at least 12 cells are empty, otherwise one.
    /// Each new tile is 2 with chance about 0.8, else 4, passed to MobileParent as level 0 or 1.
    /// The first loop counts the empty cells. The second loop walks them again and counts both
    /// chosen ordinals down to zero. With no empty cell, nothing is spawned.
    /// </summary>
    public static void Create()
    {
        //随机生成两个
        int empty = 0;//计数本次以前有多少空格
        int[] indexs;
        //从左至右 从上至下
        for (int i = 0; i < Manager.Count; i++)
        {
            if (hexagons[i].value == 0)
            {
                empty++;
            }
        }
        indexs = new int[2];
        indexs[0] = UnityEngine.Random.Range(0, empty);
        if (empty >= 12)
        {
            do
            {
                //重置防止重复
                indexs[1] = UnityEngine.Random.Range(0, empty);
            } while (indexs[1] == indexs[0]);
            // Keeps the larger ordinal in indexs[0], so the smaller one is met first and the loop
            // can stop once indexs[0] goes negative. Example: 15 empty cells with draws 3 and 9
            // become [9, 3], and the 4th and 10th empty cells get tiles.
            if (indexs[1] > indexs[0])
            {
                int val = indexs[0];
                indexs[0] = indexs[1];
                indexs[1] = val;
            }
        }
        else
        {
            // A second ordinal of -1 never reaches zero, so only one tile is placed.
            indexs[1] = -1;
        }
        for (int i = 0; i < Manager.Count; i++)
        {
            if (hexagons[i].value == 0)
            {
                //生成
                if (indexs[0] == 0)
                {
                    bool isTwo = UnityEngine.Random.Range(0f, 1f) > 0.2f;
                    hexagons[i].value = isTwo ? 2 : 4;
                    MobileParent.Get.Create(i, isTwo ? 0 : 1);
                    // Clears the flag that a move raised, so OnSettlement will not spawn again
                    // until another tile moves.
                    Manager.AgreeCreate = false;
                }
                else if (indexs[1] == 0)
                {
                    bool isTwo = UnityEngine.Random.Range(0f, 1f) > 0.2f;
                    hexagons[i].value = isTwo ? 2 : 4;
                    MobileParent.Get.Create(i, isTwo ? 0 : 1);
                }
                else if (indexs[0] < 0)
                {
                    // Both tiles have been placed, so the remaining cells need no visit.
                    return;
                }
                //管理
                indexs[0]--;
                indexs[1]--;
            }
        }
    }

    /// <summary>
    /// Adds to the running score and refreshes the on-screen text; a difference is passed elsewhere
    /// to set the score to a stored value.
    /// </summary>
    public static void AddScore(int score)
    {
        Score += score;
        UiManager.Get.Score.text = Score.ToString();
    }
    /// <summary>
    /// Slides all five lines of the chosen view; flag true packs tiles toward index 0 of each line,
    /// false toward the last index.
    /// </summary>
    public static void AllWay(Direction dir, bool flag)
    {
        //五个方向 均不处理目标为0的顺序
        for (int i = 0; i < 5; i++)
        {
            OneWay(Hexagons[(int)dir][i], flag);
        }
    }
    /// <summary>
    /// 单路的一个方向
    /// </summary>
    /// <param name="way"></param>
    /// <param name="flag">true头部</param>
    private static void OneWay(Hexagon[] way, bool flag)
    {
        // Works on the values in place. It finds the first tile from the head, moves it into the
        // head slot, then walks the rest while target marks the next slot that may still receive
        // or merge a tile. Example with flag true and [0,2,2,4]: the first 2 moves to slot 0, the
        // next 2 merges into it as 4 and scores 4, then 4 moves into slot 1, leaving [4,4,0,0].
        int count = way.Length;
        int target = flag ? 0 : count - 1;//用于向目的位置缓慢接近 offset除外
        int current = flag ? 0 : count - 1;//用于判断自身是否为0

        int offset = flag ? 1 : -1;//偏移量

        int temp;

        if (flag)
        {
            while (current < count && way[current].value == 0)
            {
                current++;
            }
            if (current >= count)//都是0 不进行任何操作
            {
                return;
            }
            //从0开始，替换一个必然移动要求
            temp = way[current].value;
            way[current].value = 0;
            way[0].value = temp;
            // If the first tile already sits at the head, this target is its own cell and
            // SetTarget leaves it still.
            MobileParent.Get.Mobiles[way[current].index].SetTarget(way[0].index);//设置移动目标
            current++;
        }
        else
        {
            while (current >= 0 && way[current].value == 0)
            {
                current--;
            }
            if (current < 0)
            {
                return;
            }
            //从0开始，替换一个必然移动要求
            temp = way[current].value;
            way[current].value = 0;
            way[count - 1].value = temp;
            MobileParent.Get.Mobiles[way[current].index].SetTarget(way[count - 1].index);
            current--;
        }
        //必然移动 后 的一个排序逻辑
        while (flag ? current < count : current >= 0)
        {
            if (way[current].value == 0)
            {
                current += offset;//向尾部方向避开目标0
                continue;
            }
            //向目标靠近，合成后不再靠近
            if (way[target].value == way[current].value)//合成
            {
                // Passing true makes the moving tile vanish on arrival and level up the tile
                // already at target.
                MobileParent.Get.Mobiles[way[current].index].SetTarget(way[target].index, true);
                way[target].value = 2 * way[current].value;
                AddScore(way[target].value);
                way[current].value = 0;
                // Stepping target past the merged cell stops a third equal tile from merging into
                // the doubled one: [2,2,2] becomes [4,2,0].
                target += offset;
                current += offset;
            }
            else
            {
                if (way[target].value == 0)
                {
                    MobileParent.Get.Mobiles[way[current].index].SetTarget(way[target].index);
                    way[target].value = way[current].value;
                    way[current].value = 0;
                    current += offset;
                }
                else
                {
                    // Target holds a different value, so the next slot becomes the candidate; when
                    // that slot is current, the tile is already packed against its neighbour and
                    // stays put.
                    target += offset;
                    if (target == current)
                    {
                        //路径上无物体阻碍或即将阻碍
                        current += offset;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes a record back into the cell values and sets the score to entry 19. An entry n becomes
    /// 2^(n+1), and -1 empties the cell. A null record, as ReadRecord returns with nothing to undo,
    /// leaves everything unchanged. Tile objects are rebuilt separately by MobileParent.Withdraw.
    /// </summary>
    public static void Withdraw(int[] record)
    {
        if (record == null)
        {
            return;
        }
        for (int i = 0; i < Manager.Count; i++)
        {
            if (record[i] > -1)
            {
                hexagons[i].value = 2;
                for (int j = 0; j < record[i]; j++)
                {
                    hexagons[i].value *= 2;
                }
            }
            else
                hexagons[i].value = 0;
        }
        AddScore(record[19] - Score);
    }

    //记录格式：0-18格 -1为空 n代表2^(n+1)，19为分数
    public static int[] GetRecord()
    {
        int[] record = new int[20];
        for (int i = 0; i < Manager.Count; i++)
        {
            record[i] = -1;
            // Starts at -1 and adds one per halving while the value exceeds 1: 8 goes to 4, 2, 1
            // in three steps, giving 2, and an empty cell stays -1.
            for (int val = hexagons[i].value; val > 1; val /= 2)
            {
                record[i]++;
            }
        }
        record[19] = Score;
        return record;
    }

    /// <summary>
    /// Returns true only when every cell is filled and no two neighbours along any line of the
    /// three views hold equal values, so no slide could move or merge anything.
    /// </summary>
    public static bool IsGameOver()
    {
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                int count = Hexagons[i][j].Length;
                int val = 0;
                for (int k = 0; k < count; k++)
                {
                    if (Hexagons[i][j][k].value == 0)
                    {
                        return false;
                    }
                    else
                    {
                        // Values here are never 0, so val is 0 only at the first cell of a line;
                        // after that it holds the previous cell's value.
                        if (val == 0)
                        {
                            val = Hexagons[i][j][k].value;
                        }
                        else if (val != Hexagons[i][j][k].value)
                        {
                            val = Hexagons[i][j][k].value;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
        }
        return true;
    }
}
