using Microsoft.Xna.Framework;

// The ability class is the abstract superclass of all abilities
// and defines the minimum requirement for an ability implemetation

namespace BRABEDOR.Abilities
{
    /// <summary>
    /// Each ability belongs to one character, passed in at construction.
    /// </summary>
    public abstract class Ability
    {
        protected Character mParent;

        public abstract void Activate(InputState input);
        public abstract void Update(float dt);
        public abstract void Deactivate();

        public Ability(Character parent)
        {
            mParent = parent;
        }
    }
}
