#!/usr/bin/env python3
"""Placeholder content generator (a stand-in for the game's missing art, sound and video).

Writes a blank .xnb for every asset Game1 loads that MonoGame's content builder cannot build on
this machine: transparent 1x1 textures (the HUD bars' one opaque white), short silent sounds,
silent songs (an .ogg beside each), one plain lit box for every model (the dragon's small, the
terrain's a flat ground slab), the radial blur effect (GLSL for OpenGL) and the video stand-in's
clips. The two fonts are real SpriteFonts built by the content builder
(src/Content/Content.mgcb). Usage: placeholders.py OUTPUT_CONTENT_FOLDER
"""
import os, shutil, struct, sys

HERE = os.path.dirname(os.path.abspath(__file__))

ASSETS = {
    'Texture2D': '''FrontEnd/TitleLogo FrontEnd/TitleScreen Models/Enemies/Archer/ArrowTrail
        Textures/Abutton Textures/Bbutton Textures/Controls Textures/Curtain Textures/Fade
        Textures/HUD/BloodSplat Textures/HUD/Complete Textures/HUD/Failed Textures/HUD/HealthBar
        Textures/HUD/Radar Textures/HUD/Target Textures/Map Textures/Pin Textures/Sprites/Dust
        Textures/Sprites/Explosion Textures/Sprites/Fireball Textures/Sprites/Glow
        Textures/Sprites/Smoke Textures/Sprites/Spark Textures/Sprites/Spawn Textures/Trial'''.split(),
    'SoundEffect': '''FrontEnd/MenuMove FrontEnd/MenuSelect Sound/ArcherDie1 Sound/ArrowHit
        Sound/ArrowWhiz Sound/Collapse Sound/Countdown Sound/Explosion Sound/Fire Sound/Fireball
        Sound/Heal Sound/Regen Sound/Roar1 Sound/Roar2 Sound/Switch Sound/TitleEffect
        Sound/WingFlap1 Speech/BehindYou Speech/CoverMe Speech/Defeat Speech/Die Speech/Lookout
        Speech/Reinforcements Speech/Reloading Speech/Scream1 Speech/Scream2 Speech/Spell1
        Speech/Spell2 Speech/Spell3 Speech/TargetDestroyed Speech/TargetEngaged Speech/Victory
        Speech/WatchFlanks Speech/Watchout'''.split() + ['Speech/Level %d' % i for i in range(1, 13)],
    'Song': ['FrontEnd/ThemeSong', 'Music/Omen'],
    'Model': '''terrain Scenario/Skybox Scenario/SkyboxX Models/Player/DragonDrop
        Models/Scenario/Tower Models/Scenario/TowerWallH Models/Scenario/TowerWallV
        Models/Scenario/MageTower Models/Enemies/Archer/ArcherAim Models/Enemies/Archer/ArcherDie
        Models/Enemies/Archer/Arrow Models/Enemies/Mage/MageDie'''.split()
        + ['Models/Player/DragonFly_0_%d' % i for i in range(30)]
        + ['Models/Enemies/Mage/MageSpell_%d' % i for i in range(9)],
    'Effect': ['AdvancedRadialBlur'],
    'Video': ['FrontEnd/IntroVideo', 'FrontEnd/TitleVideo', 'FrontEnd/DragonVideo'],
}

READER = 'Microsoft.Xna.Framework.Content.%sReader'


def uvarint(n):
    out = b''
    while n >= 0x80:
        out += bytes([n & 0x7F | 0x80])
        n >>= 7
    return out + bytes([n])


def text(s):
    data = s.encode('utf-8')
    return uvarint(len(data)) + data


def i32(*values):
    return struct.pack('<%di' % len(values), *values)


def f32(*values):
    return struct.pack('<%df' % len(values), *values)


def xnb(readers, body, shared=()):
    """The XNB container: reader table, the main object (reader 0) and shared resources."""
    data = uvarint(len(readers)) + b''.join(text(r) + i32(0) for r in readers)
    data += uvarint(len(shared)) + uvarint(1) + body
    for reader_index, payload in shared:
        data += uvarint(reader_index + 1) + payload
    return b'XNBd' + bytes([5, 0]) + struct.pack('<I', len(data) + 10) + data


def texture(name):
    """1x1 and transparent; the HUD bars' texture is opaque white, as Game1 tints it."""
    pixel = b'\xff' * 4 if name == 'Textures/HUD/HealthBar' else bytes(4)
    return xnb([READER % 'Texture2D'], i32(0, 1, 1, 1, 4) + pixel)


def sound(ms=50, rate=22050):
    samples = rate * ms // 1000
    fmt = struct.pack('<HHIIHHH', 1, 1, rate, rate * 2, 2, 16, 0)
    return xnb([READER % 'SoundEffect'],
               i32(len(fmt)) + fmt + i32(samples * 2) + bytes(samples * 2) + i32(0, samples, ms))


def song(ogg_name):
    return xnb([READER % 'Song', READER % 'Int32'], text(ogg_name) + uvarint(2) + i32(500))


def model(name):
    """The unit box. The dragon is drawn at scale 7 in front of the camera, so its box is 1.5 units
    across there; the terrain is drawn in world coordinates, so its box is the ground: top at the
    castles' base (Gameplay.castleLevel, -120), over the flight area (X -255..250, Z -260..250)."""
    if name.startswith('Models/Player/Dragon'):
        return box(half=(0.75 / 7,) * 3)
    if name == 'terrain':
        return box(centre=(-2.5, -125, -5), half=(252.5, 5, 255))
    return box()


def box(centre=(0, 0, 0), half=(0.5, 0.5, 0.5)):
    """One bone, one mesh, one part: a lit box with clockwise (front) faces seen from outside."""
    vertices, indices = b'', []
    for axis in range(3):
        for sign in (1, -1):
            n = [0, 0, 0]
            n[axis] = sign
            u = [0, 0, 0]
            u[(axis + 1) % 3] = sign
            v = [0, 0, 0]
            v[(axis + 2) % 3] = 1
            base = len(indices) // 6 * 4
            for du, dv in ((-1, -1), (1, -1), (1, 1), (-1, 1)):
                p = [centre[k] + half[k] * (n[k] + du * u[k] + dv * v[k]) for k in range(3)]
                vertices += f32(*p) + f32(*n)
            indices += [base, base + 2, base + 1, base, base + 3, base + 2]
    identity = f32(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1)
    body = struct.pack('<I', 1) + b'\0' + identity + b'\0' + struct.pack('<I', 0)
    radius = sum(h * h for h in half) ** 0.5
    body += i32(1) + b'\0' + b'\x01' + f32(*centre, radius) + b'\0' + i32(1)
    body += i32(0, 24, 0, 12) + b'\0' + uvarint(1) + uvarint(2) + uvarint(3)
    body += b'\x01' + b'\0'
    declaration = i32(24, 2, 0, 2, 0, 0, 12, 2, 3, 0)
    index_data = struct.pack('<%dH' % len(indices), *indices)
    effect = text('') + f32(0.6, 0.6, 0.6, 0, 0, 0, 0.2, 0.2, 0.2, 16, 1) + b'\0'
    readers = [READER % k for k in ('Model', 'String', 'VertexBuffer', 'VertexDeclaration',
                                    'IndexBuffer', 'BasicEffect')]
    return xnb(readers, body, [(2, declaration + struct.pack('<I', 24) + vertices),
                               (4, b'\x01' + i32(len(index_data)) + index_data),
                               (5, effect)])


def radial_blur():
    """MGFX (OpenGL profile) with one pixel shader: SpriteBatch's texture blurred radially
    toward the screen centre by BlurWidth (0 leaves it unchanged)."""
    glsl = open(os.path.join(HERE, 'placeholders', 'AdvancedRadialBlur.glsl'), 'rb').read()
    mgfx = b'MGFX' + bytes([10, 0]) + i32(0x52424C52)
    mgfx += i32(1) + text('ps_uniforms_vec4') + struct.pack('<h', 16) + i32(1, 0) + struct.pack('<H', 0)
    mgfx += i32(1) + b'\0' + i32(len(glsl)) + glsl
    mgfx += bytes([1, 0, 0, 0, 0]) + text('ps_s0') + bytes([1]) + bytes([1, 0]) + bytes([0])
    mgfx += i32(2)
    mgfx += bytes([0, 3]) + text('BlurWidth') + text('') + i32(0) + bytes([1, 1]) + i32(0, 0) + f32(0)
    mgfx += bytes([3, 7]) + text('SceneTexture') + text('') + i32(0) + bytes([0, 0]) + i32(0, 0)
    mgfx += i32(1) + text('RadialBlur') + i32(0) + i32(1) + text('P0') + i32(0) + i32(-1, 0)
    mgfx += bytes(3) + b'MGFX'
    return xnb([READER % 'Effect'], i32(len(mgfx)) + mgfx)


def video():
    """Read by the video stand-in's VideoReader (stubs/Video.cs): width, height, duration ms."""
    return xnb(['DragonForce.VideoReader, DragonForce'], i32(1280, 720, 12000))


def main(out):
    for kind, names in ASSETS.items():
        for name in names:
            path = os.path.join(out, name + '.xnb')
            os.makedirs(os.path.dirname(path), exist_ok=True)
            if kind == 'Song':
                ogg = os.path.basename(name) + '.ogg'
                shutil.copyfile(os.path.join(HERE, 'placeholders', 'silence.ogg'),
                                os.path.join(os.path.dirname(path), ogg))
                data = song(ogg)
            elif kind in ('Texture2D', 'Model'):
                data = {'Texture2D': texture, 'Model': model}[kind](name)
            else:
                data = {'SoundEffect': sound, 'Effect': radial_blur, 'Video': video}[kind]()
            with open(path, 'wb') as f:
                f.write(data)


if __name__ == '__main__':
    main(sys.argv[1])
