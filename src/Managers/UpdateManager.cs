/*
 * Drives timed game progress and saving around the app lifecycle. Init computes GameTime from the
 * stored game and sign-out times, then starts a coroutine that reports a fixed step to the user
 * service on every tick. When the app is minimized, OnApplicationPause stops that timer and
 * commits the sign-out time and data. On return it restarts the timer and lets the service catch
 * up for the time away. A separate lock-guarded table holds one job per GameObject for
 * RunAllUpdateJob to call.
 */
using UnityEngine;
using System.Collections;
using System;
using Melsatra;
using Melsatra.Data;
using System.Collections.Generic;
using VELTEVEX.Services;
using VELTEVEX.Business;

namespace VELTEVEX.Managers
{
    // effect provide ticks to help event send updates based on time
    // for cases: speed up, pause
    public class UpdateManager : MonoBehaviour
    {
        public delegate void Job();

        private VELTEVEX.Services.IUserService _UserService;
        private bool _inited;
        private Coroutine _tickTimer;

        /// <summary>
        /// Serves both as the wait between ticks and as the amount passed to UpdateGameProgress. At
        /// 0.2 there are five ticks, and so 1.0 s of progress, per real second.
        /// </summary>
        private float _timerInterval = 0.2f; // seconds

        private bool _firstLaunch;

        private object _updateJobLock = new object();
        private Dictionary<int, Job> _updateJobDict = new Dictionary<int, Job>();

        public VELTEVEX.Services.IUserService UserService
        {
            get
            {
                // Resolved from Melsatra.SC on first use and cached, so later reads reuse the same
                // instance.
                if(_UserService == null)
                {
                    _UserService = Melsatra.SC.Resolve<VELTEVEX.Services.IUserService>();
                }
                return _UserService;
            }
        }

        void Start()
        {
           GameTime.Time = Time.time;
           GameTime.TimeScale = 1f;
        }

        public void Init(bool firstLaunch)
        {
            GameTime.Calculate(UserService.UserData.GameTime, UserService.UserData.SignOutTime, DateTime.Now);
            // Until this flag is set, OnApplicationPause ignores both pause and resume.
            _inited = true;
            _firstLaunch = firstLaunch;
            // Passes fromPause as false. With _firstLaunch true it skips the catch-up call once,
            // and either way it starts the tick timer.
            DoResumeApplication(false);
        }
        
        public void InitTimer()
        {
            // This guard stops a second call from starting a parallel coroutine, which would
            // double the progress rate.
            if(_tickTimer == null)
            {
                _tickTimer = StartCoroutine(TickTimer());
            }
        }
        

        private IEnumerator TickTimer()
        {
            while (true)
            {
                TickCallback();
                // The realtime wait ignores Time.timeScale, and the first tick runs at once,
                // before any wait.
                yield return new WaitForSecondsRealtime(_timerInterval);
            }
        }

        private void KillTimer()
        {
            if(_tickTimer != null)
            {
                StopCoroutine(_tickTimer);
                _tickTimer = null;
            }
        }
        
        public void TickCallback()
        {
            UserService.UpdateGameProgress(_timerInterval);
        }
        
        public void OnApplicationPause(bool pause)
        {
            if(!_inited)
                return;
            
            if(pause) // app is minimized
            {
                Debug.Log("pause game");
                DoPauseApplication();
            }
            else
            {
                Debug.Log("resume game");
                DoResumeApplication();
            }
        }

        void DoResumeApplication(bool fromPause = true)
        {
            InitTimer();
            if(_firstLaunch)
            {
                _firstLaunch = false;
            }
            else
            {
                UserService.ResumeUpdateGameTime(UserService.UserData.SignOutTime, DateTime.Now, fromPause);
            }
            GameTime.Calculate(UserService.UserData.GameTime, UserService.UserData.SignOutTime, DateTime.Now);
        }
        
        void DoPauseApplication()
        {
            // The timer stops first so no progress is added while away, and the sign-out time is
            // set before the two commits. QuitGame repeats the same sequence.
            KillTimer();
            UserService.UpdateSignOutTime();
            UserService.CommitUnitOfWork();
            UserService.CommitDatabase();
        }

        public void QuitGame()
        {
            KillTimer();
            UserService.UpdateSignOutTime();
            UserService.CommitUnitOfWork();
            UserService.CommitDatabase();
        }

        #region UpdateJob

        public void AddUpdateJob(GameObject gameObject, Job job)
        {
            lock (_updateJobLock)
            {
                // Keyed by instance id, so each GameObject holds one job, and adding again
                // replaces it. A null gameObject throws here.
                if(!_updateJobDict.ContainsKey(gameObject.GetInstanceID()))
                {
                    _updateJobDict.Add(gameObject.GetInstanceID(), job);
                }
                else
                {
                    _updateJobDict[gameObject.GetInstanceID()] = job;
                }
            }
        }

        public void ClearUpdateJob(GameObject gameObject)
        {
            lock (_updateJobLock)
            {
                if (_updateJobDict.ContainsKey(gameObject.GetInstanceID()))
                {
                    // Sets the entry to null instead of removing it, so the key stays and
                    // RunAllUpdateJob skips it.
                    _updateJobDict[gameObject.GetInstanceID()] = null;
                }
            }
        }

        public void RunAllUpdateJob()
        {
            lock (_updateJobLock)
            {
                // Jobs run over a copy of the keys, so a job may add or clear jobs; a job cleared
                // during the pass does not run, one added runs from the next pass.
                foreach (int key in new List<int>(_updateJobDict.Keys))
                {
                    Job job = _updateJobDict[key];
                    if (job != null)
                    {
                        job();
                    }
                }
            }
        }
        #endregion
    }
    
}
