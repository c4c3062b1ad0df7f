/*
 * Drives an FxElementText from overlapping subtitle clips each frame: color and font size are
 * weighted sums of the clips, blended with the values the text had on the first processed frame,
 * and the text comes from the heaviest clip. OnPlayableDestroy writes those captured values back
 * and clears the first-frame flag so the next graph captures again.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Localization.Settings;
using LansaLix.Ares;

namespace LansaLix.Playables {
    public class SubtitleControlMixerBehaviour : PlayableBehaviour {
        private Color m_DefaultColor;
        private float m_DefaultFontSize;
        private string m_DefaultText = string.Empty;
        private FxElementText m_TrackBinding;
        private bool m_FirstFrameHappened;

        public override void ProcessFrame( Playable playable, FrameData info, object playerData ) {
            m_TrackBinding = playerData as FxElementText;

            if ( m_TrackBinding == null ) {
                return;
            }

            // Captures defaults once per graph, so later frames blend against them rather than
            // against values this mixer wrote.
            if ( !m_FirstFrameHappened ) {
                m_DefaultColor = m_TrackBinding.color;
                m_DefaultFontSize = m_TrackBinding.fontSize;

                m_FirstFrameHappened = true;
            }

            int inputCount = playable.GetInputCount();
            Color blendedColor = Color.clear;
            float blendedFontSize = 0;
            float blendedWeight = 0;
            float greatestWeight = 0;
            int validPlayables = 0;
            for ( int i = 0; i < inputCount; i++ ) {
                float inputWeight = playable.GetInputWeight( i );
                var inputPlayable = (ScriptPlayable<SubtitleControlBehaviour>)playable.GetInput( i );
                SubtitleControlBehaviour input = inputPlayable.GetBehaviour();

                blendedColor += input.color * inputWeight;
                blendedFontSize += input.fontSize * inputWeight;
                blendedWeight += inputWeight;

                // Strictly greater keeps the earlier input on a tie; no text is fetched until a
                // locale has been selected.
                if ( inputWeight > greatestWeight ) {
                    if ( LocalizationSettings.SelectedLocale != null ) {
                        m_TrackBinding.text = input.text.GetLocalizedString();
                    }

                    greatestWeight = inputWeight;
                }

                if ( !Mathf.Approximately( inputWeight, 0f ) ) {
                    validPlayables++;
                }
            }
            // Leftover weight goes to the default. Example: one clip at weight 0.5 with size 20
            // over a default of 14 gives 10 + 7 = 17.
            m_TrackBinding.color = blendedColor + m_DefaultColor * ( 1.0f - blendedWeight );
            m_TrackBinding.fontSize = Mathf.RoundToInt( blendedFontSize + m_DefaultFontSize * ( 1.0f - blendedWeight ) );

            // With no clip weighted, the text falls back to m_DefaultText.
            if ( blendedWeight == 0 ) {
                m_TrackBinding.text = m_DefaultText;
            }
        }

        public override void OnPlayableDestroy( Playable playable ) {
            m_FirstFrameHappened = false;

            if ( m_TrackBinding == null ) {
                return;
            }

            m_TrackBinding.color = m_DefaultColor;
            m_TrackBinding.fontSize = m_DefaultFontSize;
            m_TrackBinding.text = m_DefaultText;
        }
    }
}
