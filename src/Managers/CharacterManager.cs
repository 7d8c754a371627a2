using UnityEngine;
using VELTEVEX.Views;

namespace VELTEVEX.Managers
{
    /// <summary>
    /// Spawns the map's characters from pooled prefabs as children of this object, which sits in the
    /// map's space beside the tower slots: towers and enemies compare their localPositions. The
    /// caller places and initialises what it gets.
    /// </summary>
    public class CharacterManager : MonoBehaviour
    {
        public GameObject EnemyViewPrefab;
        public GameObject StandbyEnemyViewPrefab;
        public GameObject PlayerViewPrefab;
        public GameObject TreasureChestViewPrefab;
        public GameObject SalesmanViewPrefab;
        public GameObject BonusmanViewPrefab;

        readonly GameObjectPool _pool = new GameObjectPool();

        public EnemyView SpawnEnemyView()
        {
            return Spawn(EnemyViewPrefab).GetComponent<EnemyView>();
        }

        public StandbyEnemyView SpawnStandbyEnemyView()
        {
            return Spawn(StandbyEnemyViewPrefab).GetComponent<StandbyEnemyView>();
        }

        public PlayerView SpawnPlayerView()
        {
            return Spawn(PlayerViewPrefab).GetComponent<PlayerView>();
        }

        public TreasureChestView SpawnTreasureChestView()
        {
            return Spawn(TreasureChestViewPrefab).GetComponent<TreasureChestView>();
        }

        public SalesmanView SpawnSalesmanView()
        {
            return Spawn(SalesmanViewPrefab).GetComponent<SalesmanView>();
        }

        public BonusmanView SpawnBonusmanView()
        {
            return Spawn(BonusmanViewPrefab).GetComponent<BonusmanView>();
        }

        /// <summary>
        /// Deactivation runs the view's OnDisable (an enemy returns its popover there).
        /// </summary>
        public void Despawn(GameObject character)
        {
            _pool.Despawn(character, transform);
        }

        GameObject Spawn(GameObject prefab)
        {
            var character = _pool.Take(prefab, transform);
            character.SetActive(true);
            return character;
        }
    }
}
