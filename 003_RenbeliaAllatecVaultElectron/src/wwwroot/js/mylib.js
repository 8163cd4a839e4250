// MyLib.Decrypt(data, password): opens a Banano Vault wallet export's seed. The export holds it in
// the OpenSSL "Salted__" form: AES-256-CBC, key and IV from the password and salt by MD5
// (EVP_BytesToKey). Throws for a wrong password.
window.MyLib = (function () {
    function md5(bytes) {
        const k = [], r = [7, 12, 17, 22, 5, 9, 14, 20, 4, 11, 16, 23, 6, 10, 15, 21];
        for (let i = 0; i < 64; i++) k[i] = Math.floor(Math.abs(Math.sin(i + 1)) * 4294967296) | 0;
        const length = bytes.length, padded = new Uint8Array(((length + 8 >> 6) + 1) * 64);
        padded.set(bytes); padded[length] = 0x80;
        const view = new DataView(padded.buffer);
        view.setUint32(padded.length - 8, length * 8, true);
        let a0 = 0x67452301, b0 = 0xefcdab89 | 0, c0 = 0x98badcfe | 0, d0 = 0x10325476;
        for (let chunk = 0; chunk < padded.length; chunk += 64) {
            let a = a0, b = b0, c = c0, d = d0;
            for (let i = 0; i < 64; i++) {
                let f, g;
                if (i < 16) { f = (b & c) | (~b & d); g = i; }
                else if (i < 32) { f = (d & b) | (~d & c); g = (5 * i + 1) % 16; }
                else if (i < 48) { f = b ^ c ^ d; g = (3 * i + 5) % 16; }
                else { f = c ^ (b | ~d); g = (7 * i) % 16; }
                const sum = (a + f + k[i] + view.getUint32(chunk + g * 4, true)) | 0, s = r[(i >> 4) * 4 + i % 4];
                a = d; d = c; c = b; b = (b + ((sum << s) | (sum >>> (32 - s)))) | 0;
            }
            a0 = (a0 + a) | 0; b0 = (b0 + b) | 0; c0 = (c0 + c) | 0; d0 = (d0 + d) | 0;
        }
        const out = new DataView(new ArrayBuffer(16));
        [a0, b0, c0, d0].forEach((x, i) => out.setUint32(i * 4, x, true));
        return new Uint8Array(out.buffer);
    }

    async function Decrypt(data, password) {
        const bytes = Uint8Array.from(atob(data), c => c.charCodeAt(0));
        if (new TextDecoder().decode(bytes.slice(0, 8)) !== 'Salted__') throw new Error('Not an encrypted export.');
        const salt = bytes.slice(8, 16), pass = new TextEncoder().encode(password);
        let derived = new Uint8Array(0), block = new Uint8Array(0);
        while (derived.length < 48) {
            block = md5(new Uint8Array([...block, ...pass, ...salt]));
            derived = new Uint8Array([...derived, ...block]);
        }
        const key = await crypto.subtle.importKey('raw', derived.slice(0, 32), 'AES-CBC', false, ['decrypt']);
        const plain = await crypto.subtle.decrypt({ name: 'AES-CBC', iv: derived.slice(32, 48) }, key, bytes.slice(16));
        return new TextDecoder().decode(plain);
    }

    return { Decrypt };
})();

// filePick(): opens the file input "flpicker" that the vault's FileManager holds.
window.filePick = function () {
    document.getElementById('flpicker').click();
};
