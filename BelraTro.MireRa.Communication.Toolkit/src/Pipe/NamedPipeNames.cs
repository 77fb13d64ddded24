/*
 * Holds eight fixed pipe names as constants. A named-pipe server and client find each other only
 * through an identical name, so both ends must use the same constant, and any change to a value
 * must reach both.
 */
using System.IO.Pipes;
using BelraTro.MireRa.Communication.Toolkit.Pipe;

namespace BelraTro.MireRa.Communication.Toolkit.Pipe
{
    public static class NamedPipeNames
    {
        public const string PipeName1 = "Pipe_d55179022a7046d18fcf9407ca655cba";

        public const string PipeName2 = "Pipe_ec4781fc6632401bb3ed6532ec38c5d3";

        public const string PipeName3 = "Pipe_7ae21207f9604ded9316f878ae170dce";

        public const string PipeName4 = "Pipe_cf65628d216f49e5b0b3dcf829c60585";

        public const string PipeName5 = "Pipe_a8a8202f24554b6a8197ed2f3a602b98";

        public const string PipeName6 = "Pipe_864db2e413e849659f31498f75c943fe";

        public const string PipeName7 = "Pipe_ab08e7925c81490194ce509a8467c5e4";

        public const string PipeName8 = "Pipe_570e8fc32c7a488fb058d2c6f5ef67a5";
    }
}
