// Stand-in for the host's InterOpModels.ServiceConfigurationDirectory: where the host keeps the
// configuration that all users share.
using System;

namespace Agilent.B1500.InterOpModels
{
    public static class ServiceConfigurationDirectory
    {
        public static string GetCommonConfigDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
    }
}
