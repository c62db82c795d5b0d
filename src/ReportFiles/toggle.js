// Visar eller döljer elementet med id.
function $Toggle(id) {
    var element = document.getElementById(id);
    element.style.display = element.style.display == 'none' ? '' : 'none';
}

// Byter bilden mellan plus.gif och minus.gif.
function swapPic(image) {
    image.src = image.src.indexOf('plus.gif') >= 0 ? image.src.replace('plus.gif', 'minus.gif') : image.src.replace('minus.gif', 'plus.gif');
}

// Klick på själva bilden.
function changepic(event) {
    swapPic(event.target || event.srcElement);
}

// Klick på rubriken eller raden: byter dess bild med namnet name, om inte bilden själv klickades.
function changepicByName(name) {
    var event = window.event;
    if ((event.target || event.srcElement).tagName == 'IMG') {
        return;
    }
    var images = event.currentTarget.getElementsByTagName('img');
    for (var i = 0; i < images.length; i++) {
        if (images[i].name == name) {
            swapPic(images[i]);
        }
    }
}
