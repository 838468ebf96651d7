#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
#endregion

namespace CyviLix
{
    //存档文件结构体
    //存放所有需要保存的数据
    public struct SaveGameData
    {
        //是否显示提示
        public bool ShowTip;
        //亮度
        public float Brightness;
        //屏幕大小
        public float ScreenSize;
        //背景音乐音量
        public float MusicVolume;
        //音效音量
        public float SoundVolume;
        //屏幕坐标
        public Vector2 ScreenPosition;
        //记录分数的字典列表
        public SerializableDictionary<int, List<HighScore>> ScoreList;
    }
}
