/*
 * WPF shader effect that loads a pixel shader file from this assembly's resources and feeds it the
 * rendered input brush through sampler register 0.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace AllShare.Media.Player.Effects
{
    /// <summary>
    /// Shader Effect Library
    /// </summary>
    public class DeeperColorEffect : ShaderEffect
    {
        private static string m_assemblyShortName;
        /// <summary>
        /// Computed on first use and then cached. Assembly.ToString gives the full display name,
        /// and the text before the first comma is the simple name.
        /// </summary>
        private static string AssemblyShortName
        {
            get
            {
                if (m_assemblyShortName == null)
                {
                    var assembly = typeof(DeeperColorEffect).Assembly;
                    m_assemblyShortName = assembly.ToString().Split(',')[0];
                }

                return m_assemblyShortName;
            }
        }

        /// <summary>
        /// Input property
        /// </summary>
        public static DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(DeeperColorEffect), 0);

        /// <summary>
        /// Input Setter/Getter
        /// </summary>
        public Brush Input
        {
            // Sampler input for register 0; when used as an element's Effect, WPF supplies the
            // element's rendered image here.
            get { return ((Brush)(this.GetValue(InputProperty))); }
            set { this.SetValue(InputProperty, value); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DeeperColorEffect()
        {
            // Pack URI that points at DeeperColor.ps, compiled into this assembly under Effects.
            var uri = new Uri("pack://application:,,,/" + AssemblyShortName + ";component/Effects/DeeperColor.ps");
            this.PixelShader = new PixelShader() { UriSource = uri };
            // Pushes the current Input value to the shader so it has a sampler from the start.
            this.UpdateShaderValue(InputProperty);
        }
    }
}
