/*
 * Enlarges the orthographic size on screens narrower than the 2160:3840 design so the full width
 * stays visible. Example: 1080 by 2400 gives ratio 0.45, 0.45 / 0.5625 = 0.8, and size 10.8 / 0.8
 * = 13.5.
 */
using UnityEngine;

public class CamereSetting : MonoBehaviour {
    //图片先用这个size裁切到相机同一size，然后直接进行等比缩放，如果长度等大小问题则加入补偿
    public const float designWidth = 2160;
    public const float designHeight = 3840;
    public const float designOrthographicSize = 10.8f;
    //设计的宽高比例
    public const float designScale = designWidth / designHeight;
    // Use this for initialization
    void Awake () {
        //检查当前宽高比例是否大于设计比例
        var screenScale = (float)Screen.width / Screen.height;
        if (screenScale < designScale)
        {
            //计算当前的orthographicSize
            float designSizeScale = screenScale / designScale;
            gameObject.GetComponent<Camera>().orthographicSize = designOrthographicSize / designSizeScale;
        }
    }
}
