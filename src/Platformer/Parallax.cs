/*
 * Scrolls background layers vertically at a shared speed. Each layer's offset is divided by its
 * Distance, so farther layers move slower, then wrapped into Scale and rounded to whole units.
 * Distance is also written as the tile's z.
 */
using UnityEngine;

namespace Platformer
{
    [AddComponentMenu("Platformer/Camera/Parallax")]
    public class Parallax : MonoBehaviour
    {
        [SerializeField]
        private Layer[] _layers;
        [SerializeField]
        private float speed;

        [System.Serializable]
        private struct Layer
        {
            public Transform tile;

            [Range(1, 100)]
            public float Distance;
            public float Scale;

            [SerializeField]
            private float _movement;

            public float movement
            {
                get { return _movement; }
                set
                {
                    // Wrapping by Scale times Distance keeps movement bounded: with Scale 10 and
                    // Distance 2, 21 becomes 1.
                    float delta = Scale * Distance;
                    if (value >= delta)
                    {
                        _movement = value - delta;
                    }
                    else
                    {
                        _movement = value;
                    }
                }
            }
        }

        private void LateUpdate()
        {
            for (int i = 0; i < _layers.Length; ++i)
            {
                // Layer is a struct, so this is a copy; writing it back at the end of the loop
                // keeps the new movement.
                Layer layer = _layers[i];

                layer.movement += Time.deltaTime * speed;

                // Movement 5, Distance 4 and Scale 10 give Repeat(-1.25, 10) = 8.75, which rounds
                // to 9.
                float x = Libraries.PixelPerfect.RoundPixelsPerUnit(Mathf.Repeat(-layer.movement / layer.Distance, layer.Scale));

                layer.tile.localPosition = new Vector3(layer.tile.localPosition.x, x, layer.Distance);

                _layers[i] = layer;
            }
        }
    }
}
