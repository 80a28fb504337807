using System.CodeDom.Compiler;
using Brejc.SpatialReferencing;

namespace maperipy {

	[GeneratedCode("python", "1.0")]
	public static class SrsUtils {
		static ISrsTransformationService srsTransformationService;

		public static BoundingBox transform(BoundingBox bbox, int destSrid) {
			return new BoundingBox(srsTransformationService.TransformBbox(bbox.ToNativeBBox(), destSrid));
		}

		public static void Initialize(ISrsTransformationService srsTransformationService) {
			SrsUtils.srsTransformationService = srsTransformationService;
		}
	}
}
