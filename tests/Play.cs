// 测试助手：加载示例的场景。脚本有静态状态，所以测试一次跑一个，每次启动前重置。
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    /// <summary>
    /// Holds the scripts' console output for the current load; tests search it for sound messages.
    /// </summary>
    public static StringWriter Output;

    //在新的空目录里启动；cells为存档的格子，写成"格=数值"
    public static void Start(string cells = null, string more = "", int width = 1080, int height = 1920)
    {
        // Each Start gets a new temp directory so an earlier PlayerPrefs.txt is not seen; Load
        // keeps the current one.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        if (cells != null)
        {
            // Cells missing from the string stay -1 and load as empty.
            var levels = Enumerable.Repeat(-1, Manager.Count).ToArray();
            foreach (var pair in cells.Split(' ').Select(c => c.Split('=')))
            {
                // Saves hold levels, not values: level is log2(value) - 1, so 2 becomes 0 and 8
                // becomes 2.
                levels[int.Parse(pair[0])] = (int)Math.Log2(int.Parse(pair[1])) - 1;
            }
            // Writes one i=level line per cell, then any extra keys such as Score and Top.
            File.WriteAllText("PlayerPrefs.txt", string.Concat(levels.Select((level, i) => $"{i}={level}\n")) + more);
        }
        Load(width, height);
    }

    //在同一目录里重新启动，如同关掉游戏再打开
    public static void Load(int width = 1080, int height = 1920)
    {
        foreach (var type in typeof(Manager).Assembly.GetTypes())
        {
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                //分数、移动计数等值类型回到默认值；单例和表由Awake重建
                if (!field.IsLiteral && !field.IsInitOnly && field.FieldType.IsValueType)
                {
                    // Consts and readonly fields are skipped; mutable value-type statics go back
                    // to zero or false.
                    field.SetValue(null, Activator.CreateInstance(field.FieldType));
                }
            }
        }
        // A new writer on each load, so Output holds only this run's messages.
        Console.SetOut(Output = new StringWriter());
        Scene.Load(width, height);
        Scene.Settle();
    }

    //Calculate里的局面和屏幕上的局面，都写成"格=数值"
    public static string Board() => string.Join(" ", Calculate.hexagons.Where(h => h.value > 0).Select(h => $"{h.index}={h.value}"));
    /// <summary>
    /// Uses the same cell=value format as Board so the two strings can be compared; "." from
    /// Scene.Cell marks an empty cell.
    /// </summary>
    public static string Shown() => string.Join(" ", Enumerable.Range(0, Manager.Count).Where(i => Scene.Cell(i) != ".").Select(i => $"{i}={Scene.Cell(i)}"));
    public static Mobile[] Mobiles => Enumerable.Range(0, Manager.Root.childCount).Select(i => Manager.Root.GetChild(i).GetComponent<Mobile>()).Where(m => m != null).ToArray();
    public static int Tiles => Calculate.hexagons.Count(h => h.value > 0);
    /// <summary>
    /// Counts the undo tags painted red, which the tests take as the number of stored undo steps.
    /// </summary>
    public static int RedTags => WithdrawTag.Get.Tags.Count(tag => tag.GetComponent<Image>().color.Equals(Color.red));
    public static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;
}
