/*
 * Exposes an inspector-set EntityTypeEnum tag on a Unity component, read-only.
 */
using Enums;
using UnityEngine;

namespace Entities
{
    public class EntityType : MonoBehaviour
    {
        [SerializeField] private EntityTypeEnum _type;

        public EntityTypeEnum Type => _type;
    }
}
