using System.Runtime.InteropServices;

// IpcChannel derives its AES key from this GUID, so every process on the channel must carry the same one.
[assembly: Guid("f9499675-f4a6-416a-ae1e-6eed6d58146f")]
