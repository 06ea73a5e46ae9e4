using UnityEngine;

namespace VLabInteractiveAbility
{
    // 对象池解析器, 负责创建池中的对象
    public abstract class AbsPoolResolver
    {
        // 初始化时传入的用户数据
        public object userData;

        // 创建对象
        public abstract T Product<T>() where T : Object;
    }
}
