/*
 * Shows a destructible obstacle whose health moves it through four visual stages, each stage
 * spanning a third of its base health. Init copies the saved health and picks the starting stage.
 * TakeDamage lowers the local health and picks a hit or break animation from the bands before and
 * after the blow; reaching zero removes the saved obstacle and disables its collider. A restore
 * either waits in a coroutine until no collider tagged "Enemy" lies within 99.75 units, or, when
 * triggered by a skill, resets at once. Both paths end in ResetObstacle, which refills health and
 * writes it back through UserService.
 */
using System.Collections;
using System.Linq;
using VELTEVEX.Business;
using UnityEngine;

namespace VELTEVEX.Views
{
    public class ObstacleView : BaseView
    {
        public UserObstacle UserObstacle { get; set; }
        public ObstacleAnimator ObstacleAnimator;
        public BoxCollider ObstacleCollider;
        /// <summary>
        /// Local health, lowered by TakeDamage and written to UserService only by
        /// UpdateUserObstacle or ResetObstacle.
        /// </summary>
        private int _health;
        /// <summary>
        /// Full health from the obstacle definition; every stage threshold is a third of this
        /// value.
        /// </summary>
        private int _baseHealth;
        /// <summary>
        /// Set by the last restore trigger and read by ResetObstacle, which may run later from the
        /// coroutine.
        /// </summary>
        private bool _animate;

        public void Init(UserObstacle userObstacle)
        {
            UserObstacle = userObstacle;
            _health = UserObstacle.Health;
            _baseHealth = UserObstacle.Obstacle.Health;
            // A saved obstacle at zero or less health starts broken and cannot be hit.
            ObstacleCollider.enabled = _health > 0;

            // Example with base health 90: health 61 to 90 is Stage1, 31 to 60 is Stage2, 1 to 30
            // is Stage3, and 0 or less is Stage4.
            if (_health > _baseHealth * 2.0f / 3.0f)
            {
                ObstacleAnimator.Init("Stage1");
            }
            else if (_health <= _baseHealth * 2.0f / 3.0f && _health > _baseHealth * 1.0f / 3.0f)
            {
                ObstacleAnimator.Init("Stage2");
            }
            else if (_health <= _baseHealth * 1.0f / 3.0f && _health > 0)
            {
                ObstacleAnimator.Init("Stage3");
            }
            else
            {
                ObstacleAnimator.Init("Stage4");
            }
        }

        public void TakeDamage(int damage)
        {
            // Once broken, further damage is ignored, so the obstacle is removed from the user
            // data only once.
            if (!IsDead())
            {
                var previousHealth = _health;
                _health -= damage;

                if (_health <= 0)
                {
                    Debug.Log("obstacle " + UserObstacle.Slot + " break!");
                    // Removal happens before the animation choice, so a finishing blow both drops
                    // the saved obstacle and plays the final break below.
                    UserService.RemoveUserObstacle(UserObstacle);
                    ObstacleCollider.enabled = false;
                }

                // Staying in the same band plays that stage's hit, while dropping to a lower band
                // plays a break and loops the new stage. Example with base 90: a blow from 80 to
                // 20 skips Stage2 and plays only Stage2Break before looping Stage3.
                if (previousHealth > _baseHealth * 2.0f / 3.0f)
                {
                    if (_health > _baseHealth * 2.0f / 3.0f)
                    {
                        ObstacleAnimator.StopAnimation();
                        ObstacleAnimator.PlayAnimation("Stage1Hit", false);
                        ObstacleAnimator.AppendAnimation("Stage1", true);
                    }
                    else if (_health > _baseHealth * 1.0f / 3.0f)
                    {
                        ObstacleAnimator.StopAnimation();
                        ObstacleAnimator.PlayAnimation("Stage1Break", false);
                        ObstacleAnimator.AppendAnimation("Stage2", true);
                    }
                    else if (_health > 0)
                    {
                        ObstacleAnimator.StopAnimation();
                        ObstacleAnimator.PlayAnimation("Stage2Break", false);
                        ObstacleAnimator.AppendAnimation("Stage3", true);
                    }
                    else
                    {
                        ObstacleAnimator.StopAnimation();
                        ObstacleAnimator.PlayAnimation("Stage3Break", false);
                        ObstacleAnimator.AppendAnimation("Stage4", true);
                    }
                }
                else if (previousHealth > _baseHealth * 1.0f / 3.0f)
                {
                    if (_health > _baseHealth * 1.0f / 3.0f)
                    {
                        ObstacleAnimator.StopAnimation();
                        ObstacleAnimator.PlayAnimation("Stage2Hit", false);
                        ObstacleAnimator.AppendAnimation("Stage2", true);
                    }
                    else if (_health > 0)
                    {
                        ObstacleAnimator.StopAnimation();
                        ObstacleAnimator.PlayAnimation("Stage2Break", false);
                        ObstacleAnimator.AppendAnimation("Stage3", true);
                    }
                    else
                    {
                        ObstacleAnimator.StopAnimation();
                        ObstacleAnimator.PlayAnimation("Stage3Break", false);
                        ObstacleAnimator.AppendAnimation("Stage4", true);
                    }
                }
                else if (previousHealth > 0)
                {
                    if (_health > 0)
                    {
                        ObstacleAnimator.StopAnimation();
                        ObstacleAnimator.PlayAnimation("Stage3Hit", false);
                        ObstacleAnimator.AppendAnimation("Stage3", true);
                    }
                    else
                    {
                        ObstacleAnimator.StopAnimation();
                        ObstacleAnimator.PlayAnimation("Stage3Break", false);
                        ObstacleAnimator.AppendAnimation("Stage4", true);
                    }
                }
            }
        }

        public void SetAlpha(float alpha)
        {
            ObstacleAnimator.SkeletonAnimation.skeleton.SetColor(new Color(1.0f, 1.0f, 1.0f, alpha));
        }

        public bool IsDead()
        {
            return _health <= 0;
        }

        public void UpdateUserObstacle()
        {
            UserService.SetUserObstacleHealth(UserObstacle, _health);
        }

        public void TriggerRestoreObstacle(bool animate = true)
        {
            // Cancels any restore coroutine already waiting, so only one check loop runs per
            // obstacle.
            StopAllCoroutines();
            _animate = animate;
            StartCoroutine(CheckRestoreObstacle());
        }

        public void TriggerRestoreObstacleBySkill(bool animate = true)
        {
            // Cancels a pending wait so the skill restore takes effect immediately instead of
            // waiting for enemies to leave.
            StopAllCoroutines();
            _animate = animate;
            ResetObstacle();
        }

        private void ResetObstacle()
        {
            _health = _baseHealth;
            // The refilled health is saved at once, unlike damage, which stays local until
            // UpdateUserObstacle.
            UserService.SetUserObstacleHealth(UserObstacle, _health);
            ObstacleCollider.enabled = true;
            if (_animate)
            {
                ObstacleAnimator.PlayAnimation("Restore", false);
                ObstacleAnimator.AppendAnimation("Stage1", true);
            }
            else
            {
                ObstacleAnimator.PlayAnimation("Stage1", true);
            }
        }

        public IEnumerator CheckRestoreObstacle()
        {
            while (true)
            {
                // Any collider within 99.75 units of the obstacle's position counts, so restore
                // waits until no enemy collider is that close.
                var enemyColliders = Physics.OverlapSphere(transform.position, 99.75f);
                
                if (!enemyColliders.Any(x => x.tag == "Enemy"))
                {
                    ResetObstacle();
                    break;
                }
                
                // While waiting, the broken Stage4 loop is kept, restarting only if another
                // animation has replaced it.
                if (ObstacleAnimator.CurrentAnimation != "Stage4")
                {
                    ObstacleAnimator.PlayAnimation("Stage4", true);
                }
                // Polls every 0.1 seconds of scaled game time, so the check pauses when
                // Time.timeScale is zero.
                yield return new WaitForSeconds(0.1f);
            }
            yield break;
        }
    }
}
