/*
 * A persona that adds nothing to what the base class sets up.
 */
namespace Evdarel.AI.Personas
{
    public class NonePersona : Persona
    {
        public NonePersona() : base()
        {
        }
    }
}
