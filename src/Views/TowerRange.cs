using UnityEngine;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Circle showing a tower's reach. It sits in the map's space, where its art is one map unit in
    /// radius, so its scale is the range in map units.
    /// </summary>
    public class TowerRange : MonoBehaviour
    {
        public void DisplayTowerRange(Vector3 position, float radius)
        {
            gameObject.SetActive(true);
            transform.position = position;
            transform.localScale = Vector3.one * radius;
        }
    }
}
