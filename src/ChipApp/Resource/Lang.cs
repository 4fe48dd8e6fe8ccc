using System.Resources;

namespace Resource
{
    /// <summary>
    /// Texts of the record export and the device page, from Lang.resx and its zh-CN and zh-TW
    /// translations.
    /// </summary>
    public class Lang
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager("ChipApp.Resource.Lang", typeof(Lang).Assembly);
    }
}
