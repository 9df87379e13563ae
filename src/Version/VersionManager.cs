/*
 * Lazily created singleton whose update check always reports that no app update is needed.
 */
using UnityEngine;

namespace Version
{
    public class VersionManager
    {
        private static VersionManager instance;
        // 获取实例
        public static VersionManager GetInstance()
        {
            if (instance == null)
            {
                instance = new VersionManager();
            }
            return instance;
        }

        /**
         * 判断该App是否需要更新
         */
        public bool AppVersionNeedUpdate()
        {
            // Hard-coded result, so callers always carry on without updating.
            return false;
        }
    }
}
