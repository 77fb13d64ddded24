/*
 * Holds one terminal app's icon URI, name and type. These are set only through the internal
 * constructor and read-only outside it.
 */
using System;
using BelraTro.MireRa.Communication.Data.Command;

namespace MireRa.Modules.More
{
    public sealed class TerminalApp
    {
        public Uri Icon { get; private set; }
        public string Name { get; private set; }
        public TerminalAppType TerminalAppType { get; private set; }

        internal TerminalApp(Uri icon, string name, TerminalAppType terminalAppType)
        {
            Icon = icon;
            Name = name;
            TerminalAppType = terminalAppType;
        }
    }
}
