#ifdef GL_ES
precision mediump float;
#endif
uniform vec4 ps_uniforms_vec4[1];
uniform sampler2D ps_s0;
varying vec4 vTexCoord0;
varying vec4 vFrontColor;
void main()
{
    vec2 toCentre = vTexCoord0.xy - vec2(0.5, 0.5);
    vec4 sum = vec4(0.0);
    for (int i = 0; i < 8; i++)
        sum += texture2D(ps_s0, vec2(0.5, 0.5) + toCentre * (1.0 + ps_uniforms_vec4[0].x * float(i) / 7.0));
    gl_FragColor = sum / 8.0 * vFrontColor;
}
