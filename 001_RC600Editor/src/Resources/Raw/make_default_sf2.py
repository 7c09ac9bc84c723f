# Writes default.sf2, the internal synthesizer's built-in SoundFont (MeltySynthMidiService), in its
# plainest working form: one short decaying noise burst as the sample of one instrument, offered as
# preset 0 of bank 0 and of the drum bank 128. Run: python3 make_default_sf2.py
import math, random, struct

def chunk(tag, data):
    return tag + struct.pack('<I', len(data)) + data + (b'\0' if len(data) % 2 else b'')

def lst(tag, *chunks):
    return chunk(b'LIST', tag + b''.join(chunks))

def name(text):
    return text.encode('ascii').ljust(20, b'\0')

random.seed(600)
count, rate = 1024, 22050
samples = [int(12000 * random.uniform(-1, 1) * math.exp(-6 * i / count)) for i in range(count)]
smpl = struct.pack('<%dh' % (count + 46), *(samples + [0] * 46))

phdr = b''.join(name(n) + struct.pack('<HHHIII', 0, bank, bag, 0, 0, 0)
                for n, bank, bag in (('Standard', 0, 0), ('Drums', 128, 1), ('EOP', 0, 2)))
pbag = struct.pack('<6H', 0, 0, 1, 0, 2, 0)
pgen = struct.pack('<6H', 41, 0, 41, 0, 0, 0)          # instrument 0 in each preset zone
inst = name('Hit') + struct.pack('<H', 0) + name('EOI') + struct.pack('<H', 1)
ibag = struct.pack('<4H', 0, 0, 1, 0)
igen = struct.pack('<4H', 53, 0, 0, 0)                  # sample 0
shdr = (name('Hit') + struct.pack('<5IBbHH', 0, count, 0, 0, rate, 60, 0, 0, 1)
        + name('EOS') + struct.pack('<5IBbHH', 0, 0, 0, 0, 0, 0, 0, 0, 0))
zero_mod = b'\0' * 10

sf2 = chunk(b'RIFF', b'sfbk'
            + lst(b'INFO', chunk(b'ifil', struct.pack('<HH', 2, 1)), chunk(b'isng', b'EMU8000\0'), chunk(b'INAM', b'default\0'))
            + lst(b'sdta', chunk(b'smpl', smpl))
            + lst(b'pdta', chunk(b'phdr', phdr), chunk(b'pbag', pbag), chunk(b'pmod', zero_mod), chunk(b'pgen', pgen),
                  chunk(b'inst', inst), chunk(b'ibag', ibag), chunk(b'imod', zero_mod), chunk(b'igen', igen), chunk(b'shdr', shdr)))
open('default.sf2', 'wb').write(sf2)
