#region Using Statements
#endregion

namespace CyviLix
{
    //存储方式
    //用于选择是在操作哪种存储方式
    internal enum StorageFunction
    {
        //无动作
        Nothing,
        //存储
        Saving,
        //读取
        Loading
    }

    //存储状态
    //用于保存当前存储器的当前状况
    internal enum StorageState
    {
        //尚未使用
        NotUsing,
        //可以选择存储设备
        ReadyToSelectStorageDevice,
        //选择存储设备中
        SelectingStorageDevice,
        //可以选择存储容器
        ReadyToOpenStorageContainer,
        //选择存储容器中
        OpeningStorageContainer,
        //准备存储或读取
        ReadyToUse,
        //读取一半放弃，不打算以后读取
        NeverUsing
    }
}
