// Replaces CAAMS, the duty-free customs system (BaseService.Common.Logic).
using System;

namespace BaseService.Common.Logic
{
    public static class CaamsService
    {
        // Placeholder until issue 8 (duty-free identity, flights, quota) writes the CAAMS replacement.
        public static void Placeholder()
        {
            throw new NotImplementedException("issue 8");
        }
    }
}
