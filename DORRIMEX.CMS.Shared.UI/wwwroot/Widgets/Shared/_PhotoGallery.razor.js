// Module of Shared/_PhotoGallery: a lightbox over the page showing one picture large, with
// previous, next and close. init() takes the pictures ({href, title}); open(i) shows picture i.
let pictures = [];
let current = 0;
let box = null;

export function init(list) {
    pictures = list || [];
}

export function open(index) {
    if (pictures.length === 0) {
        return;
    }
    if (!box) {
        box = document.createElement("div");
        box.className = "photo-gallery-lightbox";
        box.style.cssText = "position:fixed;inset:0;z-index:1000;display:flex;align-items:center;" +
            "justify-content:center;gap:1em;background:rgba(0,0,0,.85);color:#fff;font-size:2em";
        box.innerHTML = '<button class="close" title="Close">&times;</button>' +
            '<button class="prev" title="Previous">&lsaquo;</button>' +
            '<figure><img alt="" /><figcaption></figcaption></figure>' +
            '<button class="next" title="Next">&rsaquo;</button>';
        box.querySelector("img").style.cssText = "max-width:80vw;max-height:80vh";
        box.querySelector(".close").style.cssText = "position:absolute;top:.5em;right:.5em";
        box.querySelector(".close").onclick = close;
        box.querySelector(".prev").onclick = () => show(current - 1);
        box.querySelector(".next").onclick = () => show(current + 1);
        document.body.appendChild(box);
    }
    show(index);
}

function show(index) {
    current = (index + pictures.length) % pictures.length;
    const picture = pictures[current];
    box.querySelector("img").src = picture.href;
    box.querySelector("figcaption").textContent = picture.title || "";
    box.style.display = "flex";
}

function close() {
    box.style.display = "none";
}
