using UnityEngine;

namespace BeautifyEffect {

    /// <summary>
    /// Selects how outline edges are found: camera depth differences or colour edges via Sobel.
    /// </summary>
    public enum BEAUTIFY_OUTLINE_MODE {
        /// <summary>
        /// Outlines as detected by difference in depth as rendered by the camera
        /// </summary>
        Depth,
        /// <summary>
        /// Outlines as detected by color differences using the Sobel filter
        /// </summary>
        Sobel
    }
}
