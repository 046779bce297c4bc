namespace RPGSuiteUnityFramework.Scripts.RPGSuiteCore {
    /// <summary>
    /// Settings shared by the framework's scenes.
    /// </summary>
    public static class RPGSuiteCore {
        public static class Config {
            /// <summary>
            /// The scene shown once loading is done: the profile menu (login and character selection).
            /// </summary>
            public static string sceneAfterLoad = "Profile";
        }
    }
}
