/*
 * Holds an add-in type name together with the folder where its logs live.
 */
using System;

namespace RepairRegistry
{
    public class AddInTypeWithLogFolder
    {
        public string Type { get; set; }
        public string LogFolder { get; set; }
    }
}
