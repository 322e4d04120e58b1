// The device stand-in's input hook (not a package): the device hands each input line to TryAnswer first; a question
// that a dialog, the camera or the microphone stand-in is waiting on takes it (oldest first).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs
{
    public static class DeviceInput
    {
        static readonly List<TaskCompletionSource<string>> pending = new List<TaskCompletionSource<string>>();

        public static bool Waiting { get { lock (pending) return pending.Count > 0; } }

        public static bool TryAnswer(string line)
        {
            TaskCompletionSource<string> question;
            lock (pending)
            {
                if (pending.Count == 0) return false;
                question = pending[0];
                pending.RemoveAt(0);
            }
            question.TrySetResult(line);
            return true;
        }

        internal static Task<string> Ask(string prompt, CancellationToken cancel = default)
        {
            var question = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (pending) pending.Add(question);
            cancel.Register(() => { lock (pending) pending.Remove(question); question.TrySetCanceled(); });
            Console.Out.WriteLine(prompt);
            return question.Task;
        }
    }
}
