using System.IO;
using System.Reflection;

namespace Syrovex.OCR.Core.Model
{
    /// <summary>
    /// 病历目录帮助类
    /// </summary>
    public class ModuleFileHelper
    {
        /// <summary>
        /// 获取目录规则文件内容
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetModuleFile(string filePath)
        {
            // Default embedded resource name holding the encrypted rules.
            if (string.IsNullOrEmpty(filePath)) { filePath = "Syrovex.OCR.Core.CatalogueRule.module"; }

            // The name is tried first as a resource in the assembly that holds SyrovexOCRBase.
            // Only when no such resource exists is it opened as a file path, which throws if the
            // file is missing.
            using (Stream manifestResourceStream = Assembly.GetAssembly(typeof(SyrovexOCRBase)).GetManifestResourceStream(filePath))
            {

                if (manifestResourceStream != null)
                {
                    using (StreamReader streamReader = new StreamReader(manifestResourceStream))
                    {
                        return streamReader.ReadToEnd();
                    }
                }


                using (StreamReader streamReader = new StreamReader(filePath))
                {
                    return streamReader.ReadToEnd();
                }
            }
        }
    }
}
