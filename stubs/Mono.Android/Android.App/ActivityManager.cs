// Stand-in for the Android host (Mono.Android): Android.App.ActivityManager; the app's one task holds the running
// activities; before the first is created, it is the task that the launcher starts, with the launcher activity whose
// icon was tapped (the MainLauncher unless told another).
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public class ActivityManager : Java.Lang.Object
    {
        public class RunningTaskInfo : Java.Lang.Object
        {
            public ComponentName TopActivity { get; internal set; }

            public int NumActivities { get; internal set; }
        }

        /// <summary>
        /// The launcher activity (full name) whose icon starts the app; null: the MainLauncher.
        /// </summary>
        public static string AtividadeDoLauncher { get; set; }

        public IList<RunningTaskInfo> GetRunningTasks(int maxNum)
        {
            var tarefas = new List<RunningTaskInfo>();
            IList<Activity> pilha = Activity.Pilha;
            if (maxNum > 0 && pilha.Count > 0)
            {
                Activity topo = pilha[pilha.Count - 1];
                tarefas.Add(new RunningTaskInfo { TopActivity = new ComponentName(topo.PackageName, topo.GetType().FullName), NumActivities = pilha.Count });
            }
            else if (maxNum > 0)
                tarefas.Add(new RunningTaskInfo { TopActivity = AtividadeDoLauncher != null ? new ComponentName(Application.Context.PackageName, AtividadeDoLauncher)
                    : new Android.Content.PM.PackageManager().GetLaunchIntentForPackage(Application.Context.PackageName).Component, NumActivities = 1 });
            return tarefas;
        }
    }
}
