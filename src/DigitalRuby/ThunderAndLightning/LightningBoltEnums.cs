/*
 * Enums that select how lightning bolt quality is chosen and how bolts are rendered.
 */
namespace DigitalRuby.ThunderAndLightning {
	public enum LightningBoltQualitySetting {
		UseScript,
		LimitToQualitySetting
	}

	public enum LightningBoltRenderMode {
		MeshRendererSquareBillboardGlow,
		MeshRendererLineGlow
	}
}
