namespace MireRa.Globalization {
    /// <summary>
    /// Short name the callers use for Localizer.Get.
    /// </summary>
    public static class R {
        public static string Get(object resourceKey) {
            return Localizer.Get(resourceKey);
        }
    }
}
