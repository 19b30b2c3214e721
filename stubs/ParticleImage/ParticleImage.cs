// Stand-in for the ParticleImage package's UI particle emitter; nothing is emitted or drawn.
using UnityEngine.UI;

namespace AssetKits.ParticleImage
{
    public class ParticleImage : MaskableGraphic { }
}
