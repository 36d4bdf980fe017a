// Global functions the components call through IJSRuntime, and the MENU object the header bars'
// inline onclick attributes call.

function ScrollElementIntoView(id) {
    var element = document.getElementById(id);
    if (element) {
        element.scrollIntoView({ behavior: "smooth", block: "start" });
    }
}

// add true adds the class to <body>, false removes it.
function AddBodyClass(add, className) {
    document.body.classList.toggle(className, add);
}

// Reports to the .NET object's IsIntersecting(bool) whether the element with this id is in view.
window.setupWatcher = function (id, dotNetRef) {
    var element = document.getElementById(id);
    if (!element) {
        return;
    }
    new IntersectionObserver(function (entries) {
        dotNetRef.invokeMethodAsync("IsIntersecting", entries[0].isIntersecting);
    }).observe(element);
};

window.redirectToUrl = function (url) {
    window.location.href = url;
};

// Marks the header "stuck" once the page has scrolled.
window.onScrollHeaderStuck = function () {
    var update = function () {
        var header = document.getElementById("header");
        if (header) {
            header.classList.toggle("stuck", window.scrollY > 0);
        }
    };
    window.addEventListener("scroll", update);
    update();
};

// The caller treats exactly "Copied to clipboard" as success and shows any other text as an error.
window.clipboardCopy = {
    copyText: function (text) {
        return navigator.clipboard.writeText(text)
            .then(function () { return "Copied to clipboard"; })
            .catch(function (error) { return "Copy failed: " + error; });
    }
};

// The menu overlay: open(event, menuId, toggle) shows the overlay (toggle: shows or hides it); the
// root menu's id shows the root sub-menu again (the back buttons).
window.MENU = {
    open: function (event, menuId, toggle) {
        var header = document.getElementById("header");
        if (!header) {
            return;
        }
        var show = toggle ? !header.classList.contains("menu-open") : true;
        header.classList.toggle("menu-open", show);
        var root = document.querySelector("[data-menu-id]");
        if (show && root && String(menuId) === root.getAttribute("data-menu-id")) {
            document.querySelectorAll("#menu-popup .sub-menu").forEach(function (subMenu) {
                subMenu.classList.toggle("open", !subMenu.querySelector(".btn-back"));
            });
        }
    }
};

// The SelreDor_2024 header's menu and close buttons have no Blazor handler.
document.addEventListener("click", function (event) {
    var button = event.target.closest && event.target.closest("#main-menu, #close-menu");
    if (button) {
        MENU.open(event, button.getAttribute("data-menu-id"), true);
    }
});
