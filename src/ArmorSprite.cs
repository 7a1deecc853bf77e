/*
 * Declares an ItemSprite subclass that adds no members of its own.
 */
using UnityEngine;

public class ArmorSprite : ItemSprite {

}
