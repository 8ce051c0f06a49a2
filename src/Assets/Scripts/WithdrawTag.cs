/*
 * Keeps up to three undo snapshots as a stack, each a 20-entry record, with one tag per slot
 * colored red while the slot holds a snapshot. Manager takes a snapshot before each swipe with
 * AddTempRecord and pushes it with AddRecord only when the move completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class WithdrawTag : MonoBehaviour
{
    public static WithdrawTag Get;
    public GameObject[] Tags = new GameObject[WithdrawCount];
    public const int WithdrawCount = 3;
    public int[][] Record = new int[WithdrawCount][];

    public int[] tempRecord;

    /// <summary>
    /// Top of the stack; -1 when empty.
    /// </summary>
    private int curindex = -1;
    private void Awake()
    {
        Get = this;
        tempRecord = new int[20];
        for (int i = 0; i < WithdrawCount; i++)
        {
            Tags[i] = transform.GetChild(i).gameObject;
            Record[i] = new int[20];
        }
    }
    private void SetColor(bool flag, int index)
    {
        if (flag)
        {
            Tags[index].GetComponent<Image>().color = Color.red;
        }
        else
        {
            Tags[index].GetComponent<Image>().color = Color.white;
        }
    }
    public void AddRecord()
    {
        if (curindex < 2)
        {
            curindex++;
            //说明还有空间
            for (int i = 0; i < Manager.Count; i++)
            {
                Record[curindex][i] = tempRecord[i];
            }
            Record[curindex][19] = tempRecord[19];
            SetColor(true, curindex);
        }
        else {
            // When the stack is full, the oldest entry is dropped by shifting the others down,
            // then the push repeats, so after a fourth move the three most recent remain.
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    Record[i][j] = Record[i + 1][j];
                }
            }
            curindex--;
            AddRecord();
        }
    }
    //移动前保存当前局面
    public void AddTempRecord()
    {
        tempRecord = Calculate.GetRecord();
    }
    public int[] ReadRecord()
    {
        // Returns a copy of the top snapshot and pops it, or null when empty.
        if (curindex > -1)
        {
            int[] readtempdata = new int[20];
            for (int i = 0; i <= 19; i++)
            {
                readtempdata[i] = Record[curindex][i];
            }
            //分数通过差值改回去
            Calculate.AddScore(Record[curindex][19] - Calculate.Score);
            SetColor(false, curindex);
            //回想掉了记录
            curindex--;
            return readtempdata;
        }
        return null;//不应与执行回退
    }

    public void Reset()
    {
        for (; curindex >= 0; curindex--)
        {
            SetColor(false, curindex);
        }
    }
}
